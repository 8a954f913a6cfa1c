using System;
using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Defines the desired update mode for a Zip file.
	/// </summary>
	public enum FileUpdateMode
	{
		/// <summary>
		/// Perform all updates on temporary files ensuring that the original file is saved.
		/// </summary>
		Safe,
		/// <summary>
		/// Update the archive directly, which is faster but less safe.
		/// </summary>
		Direct,
	}

	/// <summary>
	/// Defines facilities for creating, opening and closing streams used by
	/// a <see cref="ZipFile"/>.
	/// The way in which streams are created can be tailored by
	/// implementing this interface and using it in the ZipFile constructors or
	/// ZipFile.IsArchive method.
	/// </summary>
	/// <seealso cref="DiskArchiveStorage"></seealso>
	/// <seealso cref="MemoryArchiveStorage"></seealso>
	public interface IArchiveStorage
	{
		/// <summary>
		/// Gets the <see cref="FileUpdateMode"/> to apply.
		/// </summary>
		FileUpdateMode UpdateMode
		{
			// Read-only, and chosen by the implementation. In Safe mode updates go through
			// GetTemporaryOutput and then ConvertTemporaryToFinal, so the original stays intact
			// until the end. In Direct mode the archive is written in place through
			// OpenForDirectUpdate.
			get;
		}

		/// <summary>
		/// Get the stream to use for writing a new output archive.
		/// </summary>
		/// <returns>A new writeable stream.</returns>
		/// <remarks>The value returned must be writeable, seekable and truncateable.</remarks>
		Stream GetTemporaryOutput();

		/// <summary>
		/// Convert a temporary output stream to a final stream.
		/// </summary>
		/// <returns>The resulting final <see cref="Stream"/>.</returns>
		/// <remarks>GetTemporaryOutput and ConvertTemporaryToFinal form a pair</remarks>
		Stream ConvertTemporaryToFinal();

		/// <summary>
		/// Make a temporary copy of a stream.
		/// </summary>
		/// <param name="stream">The <see cref="Stream"/> to copy.</param>
		/// <returns>Returns a temporary output <see cref="Stream"/> that is a copy of the input.</returns>
		Stream MakeTemporaryCopy(Stream stream);

		/// <summary>
		/// Return a stream suitable for performing direct updates on the original source.
		/// </summary>
		/// <param name="stream">The current stream.</param>
		/// <returns>A stream suitable for updating/appending new entries to the archive.</returns>
		/// <remarks>This is used when <see cref="UpdateMode"/> is Direct.</remarks>
		Stream OpenForDirectUpdate(Stream stream);

		/// <summary>
		/// Dispose of this instance.
		/// </summary>
		void Dispose();
	}
}
