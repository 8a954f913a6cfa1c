namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Creates <see cref="ITaggedData"/> values from raw extra data.
	/// </summary>
	internal interface ITaggedDataFactory
	{
		/// <summary>
		/// Create an <see cref="ITaggedData"/> value for this entry.
		/// </summary>
		/// <param name="tag">The tag to use.</param>
		/// <param name="data">The data to base creation upon.</param>
		/// <param name="offset">The offset to begin extracting data from.</param>
		/// <param name="count">The number of bytes to extract.</param>
		/// <returns>A new <see cref="ITaggedData"/> value, or null if unrecognised.</returns>
		ITaggedData Create(short tag, byte[] data, int offset, int count);
	}
}
