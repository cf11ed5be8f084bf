/*
 * Packs a byte array as a 4-byte length prefix followed by its Deflate stream, and unpacks that
 * format.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

public static class GARRETRACompressor
{
	public static byte[] Compress(byte[] data) {
		using(MemoryStream ms = new MemoryStream()) {
			BinaryWriter bw = new BinaryWriter(ms);
			DeflaterOutputStream z = new DeflaterOutputStream(ms);
			bw.Write(data.Length);
			z.Write(data, 0, data.Length);
			z.Flush();
			// Close finishes the deflate output; ToArray still works on a closed MemoryStream.
			z.Close();
			return ms.ToArray();
		}
	}

	public static byte[] Decompress(byte[] data) {
		MemoryStream ms = new MemoryStream(data);
		InflaterInputStream z = new InflaterInputStream(ms);
		BinaryReader br = new BinaryReader(ms);
		// The prefix is read before inflating because both readers share one stream position.
		int count = br.ReadInt32();
		byte[] result = new byte[count];
		z.Read(result, 0, count);
		z.Close();
		ms.Close();
		return result;
	}
}
