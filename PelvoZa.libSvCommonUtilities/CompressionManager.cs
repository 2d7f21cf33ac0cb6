/*
 * Converts between UTF-8 text and GZip bytes: Compress encodes and gzips a string, while
 * DecompressToByteArray returns the raw bytes and leaves decoding them to the caller.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace PelvoZa.libSvCommonUtilities
{
    /// <summary>
    /// GZip compression of the strings and payloads exchanged with the data service.
    /// </summary>
    public static class CompressionManager
    {
        public static byte[] Compress(string text)
        {
            byte[] raw = Encoding.UTF8.GetBytes(text);
            MemoryStream compressed = new MemoryStream();
            // The GZip stream must be disposed before ToArray, because disposing writes the final
            // block. ToArray still works after disposal closes the MemoryStream.
            using (GZipStream gzip = new GZipStream(compressed, CompressionMode.Compress))
            {
                gzip.Write(raw, 0, raw.Length);
            }
            return compressed.ToArray();
        }

        public static byte[] DecompressToByteArray(byte[] compressed)
        {
            MemoryStream raw = new MemoryStream();
            using (GZipStream gzip = new GZipStream(new MemoryStream(compressed), CompressionMode.Decompress))
            {
                gzip.CopyTo(raw);
            }
            return raw.ToArray();
        }
    }
}
