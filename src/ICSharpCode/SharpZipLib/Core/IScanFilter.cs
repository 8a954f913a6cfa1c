namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Scanning filters support the concept of filtering names.  It is used by
	/// the <see cref="FileSystemScanner"/> class but not used or filters in zip
	/// archives.
	/// </summary>
	public interface IScanFilter
	{
		/// <summary>
		/// Test a name to see if it 'matches' a condition.  The precise nature
		/// of what constitutes a match is up to the implementer.
		/// </summary>
		/// <param name="name">The name to test.</param>
		/// <returns>Returns true if name matches the filter condition; false otherwise.</returns>
		bool IsMatch(string name);
	}
}
