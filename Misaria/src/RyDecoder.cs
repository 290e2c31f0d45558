using System;
using System.IO;
using System.IO.Compression;

namespace RyDecoderCs
{
	/// <summary>
	/// Handed to DecodeStream for each decode. The importer measures unpack progress itself, from
	/// the position of the input stream the decoder reads.
	/// </summary>
	public class RyProgress
	{
	}

	/// <summary>
	/// Unpacks the scene payload. Method 1 is raw deflate (RFC 1951) through the framework's
	/// DeflateStream; method 0 (stored) never gets here, the importer reads it directly.
	/// </summary>
	public class RyDecoder
	{
		public const int	METHOD_DEFLATE = 1;

		/// <summary>
		/// Decodes streamIn from its position into streamOut and sets ruiOutSize to the number of
		/// bytes written. Returns null on success, else an error text; it never throws, since it
		/// runs on the importer's decode thread.
		/// </summary>
		public string DecodeStream(int iMethod, Stream streamIn, Stream streamOut, ref uint ruiOutSize, RyProgress progress)
		{
			ruiOutSize = 0;
			if (iMethod != METHOD_DEFLATE) {
				return string.Format("unsupported compression method {0}", iMethod);
			}
			try {
				using (DeflateStream ds = new DeflateStream(streamIn, CompressionMode.Decompress, true)) {
					byte[] abBuf = new byte[65536];
					int iRead;
					while ((iRead = ds.Read(abBuf, 0, abBuf.Length)) > 0) {
						streamOut.Write(abBuf, 0, iRead);
						ruiOutSize += (uint)iRead;
					}
				}
			} catch (Exception ex) {
				return "deflate failed: " + ex.Message;
			}
			return null;
		}
	}
}
