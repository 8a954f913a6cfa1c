/*
 * Compresses or decompresses between two streams by wrapping one of them in a BZip2 stream and
 * copying through a 4096-byte buffer with StreamUtils.Copy.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Core;

namespace ICSharpCode.SharpZipLib.BZip2
{
    public static class BZip2
    {
        public static void Decompress(Stream inStream, Stream outStream, bool isStreamOwner)
        {
            if (inStream == null || outStream == null)
                throw new Exception("Null Stream");

            // When isStreamOwner is true, disposing the wrapper closes inStream and the finally
            // block closes outStream, so both are closed even if the copy throws. When it is
            // false, both stay open for the caller.
            try
            {
                using (BZip2InputStream bzipInput = new BZip2InputStream(inStream))
                {
                    bzipInput.IsStreamOwner = isStreamOwner;
                    StreamUtils.Copy(bzipInput, outStream, new byte[4096]);
                }
            }
            finally
            {
                if (isStreamOwner)
                {
                    outStream.Close();
                }
            }
        }

        public static void Compress(Stream inStream, Stream outStream, bool isStreamOwner, int level)
        {
            if (inStream == null || outStream == null)
                throw new Exception("Null Stream");

            // Mirrors Decompress: here the wrapper owns outStream and the finally block closes
            // inStream.
            try
            {
                using (BZip2OutputStream bzipOutput = new BZip2OutputStream(outStream, level))
                {
                    bzipOutput.IsStreamOwner = isStreamOwner;
                    StreamUtils.Copy(inStream, bzipOutput, new byte[4096]);
                }
            }
            finally
            {
                if (isStreamOwner)
                {
                    inStream.Close();
                }
            }
        }
    }
}
