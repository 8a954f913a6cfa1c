namespace ICSharpCode.SharpZipLib.Zip
{
	#region TestDefinitions
	/// <summary>
	/// Defines the possible values to be passed to a <see cref="ZipTestResultHandler"/> while testing an <see cref="ZipFile.TestArchive">Archive</see>
	/// </summary>
	public enum TestOperation
	{
		/// <summary>
		/// The current <see cref="TestOperation"/> is unspecified.
		/// </summary>
		Initialising,

		/// <summary>
		/// Testing an <see cref="ZipFile.TestArchive">entry's header</see> 
		/// </summary>
		EntryHeader,

		/// <summary>
		/// Testing <see cref="ZipFile.TestArchive">entry data</see>
		/// </summary>
		EntryData,

		/// <summary>
		/// The <see cref="ZipFile.TestArchive">entry</see> has been completely tested.
		/// </summary>
		EntryComplete,

		/// <summary>
		/// Running miscellaneous <see cref="ZipFile.TestArchive">tests</see>
		/// </summary>
		MiscellaneousTests,

		/// <summary>
		/// Testing is complete
		/// </summary>
		Complete
	}

	#endregion // TestDefinitions

	/// <summary>
	/// The strategy to apply to testing.
	/// </summary>
	public enum TestStrategy
	{
		/// <summary>
		/// Find the first error only.
		/// </summary>
		FindFirstError,

		/// <summary>
		/// Find all possible errors.
		/// </summary>
		FindAllErrors,
	}

	/// <summary>
	/// The operation in progress reported by a <see cref="ZipTestResultHandler"/> during testing.
	/// </summary>
	/// <seealso cref="ZipFile.TestArchive(bool, TestStrategy, ZipTestResultHandler)"></seealso>
	public delegate void ZipTestResultHandler(TestStatus status, string message);
}
