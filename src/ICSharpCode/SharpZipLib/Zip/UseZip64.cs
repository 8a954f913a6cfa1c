namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Determines how Zip64 extensions are used.
	/// </summary>
	public enum UseZip64
	{
		/// <summary>
		/// Ensure Zip64 is off.  This option is deprecated.
		/// </summary>
		Off,
		/// <summary>
		/// Zip64 is requested.
		/// </summary>
		On,
		/// <summary>
		/// Zip64 will be used when necessary but not before.
		/// </summary>
		Dynamic
	}
}
