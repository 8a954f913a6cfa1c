using System;

namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Delegate invoked when a complete file is found by <see cref="FileSystemScanner">.
	/// </summary>
	public delegate void CompletedFileHandler(object sender, ScanEventArgs e);
}
