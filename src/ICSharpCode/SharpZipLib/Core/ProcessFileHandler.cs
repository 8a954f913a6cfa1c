using System;

namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Delegate invoked when a file has been found by <see cref="DirectoryLister">.
	/// </summary>
	public delegate void ProcessFileHandler(object sender, ScanEventArgs e);
}
