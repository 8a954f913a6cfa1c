using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Defines factory methods for creating new <see cref="IDataSource">data sources</see>.
	/// </summary>
	public interface IStaticDataSource
	{
		/// <summary>
		/// Get a <see cref="Stream"/> to use as a source for values.
		/// </summary>
		/// <returns>Returns a stream providing data; or null if not available</returns>
		Stream GetSource();
	}

	/// <summary>
	/// Represents a source of data that can dynamically provide 
	/// multiple data sources based on the <see cref="ZipEntry"/> passed.
	/// </summary>
	public interface IDynamicDataSource
	{
		/// <summary>
		/// Get a data source.
		/// </summary>
		/// <param name="entry">The <see cref="ZipEntry"/> to use.</param>
		/// <param name="name">The name of the data source required (if any).</param>
		/// <returns>a source of data for <paramref name="entry"/></returns>
		Stream GetSource(ZipEntry entry, string name);
	}
}
