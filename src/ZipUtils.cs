/*
 * Decompresses downloads: DecompressFast unpickles LZ4, and Decompress inflates gzip.
 * PlatformServer.Pack puts gzip inside LZ4, so undoing it takes DecompressFast first, then
 * Decompress.
 */
using System.IO;
using System.IO.Compression;
using K4os.Compression.LZ4;

public static class ZipUtils
{
	public static byte[] DecompressFast (byte[] bytes)
	{
		return LZ4Pickler.Unpickle (bytes);
	}

	// gzip
	public static byte[] Decompress (byte[] bytes)
	{
		MemoryStream output = new MemoryStream ();
		using (GZipStream gz = new GZipStream (new MemoryStream (bytes), CompressionMode.Decompress)) {
			gz.CopyTo (output);
		}
		return output.ToArray ();
	}
}
