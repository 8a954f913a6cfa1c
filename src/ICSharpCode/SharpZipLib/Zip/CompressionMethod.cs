namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// This enum encapsulates the various methods used in Zip and Jar files
	/// for packing and unpacking data.
	/// </summary>
	public enum CompressionMethod
	{
		/// <summary>
		/// No compression.
		/// </summary>
		Stored
			= 0,
		/// <summary>
		/// Method for normal zip files.
		/// </summary>
		Deflated
			= 8,
		/// <summary>
		/// Use Deflate64 (untested).
		/// </summary>
		Deflate64
			= 9,
		/// <summary>
		/// BZip2...
		/// </summary>
		BZip2
			= 11,  // Not supported by all (most) tools...
		/// <summary>
		/// WinZip special for AES encryption (Now supported)..
		/// Check that the password is correct by calling ZipEntry.CryptoCheckValue().
		/// This will catch wrong passwords but there is a 1 in 65000 false positive.
		/// </summary>
		WinZipAES = 99
	}
}
