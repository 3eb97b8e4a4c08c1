/*
 * Packs a string as base64 text holding its UTF-8 byte count in four BitConverter bytes followed
 * by a gzip stream, and unpacks that format again. DecompressZipString instead reads the first
 * entry of a zip archive. CompressString and DecompressString must be used as a pair, because the
 * prefix is not part of gzip.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace JalnoRo.External
{
    public static class StringCompressorHelper
    {
        public static string CompressString(string text)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(text);
            var memoryStream = new MemoryStream();
            // leaveOpen is true so memoryStream survives disposal of the gzip stream. That
            // disposal writes the gzip trailer, so the bytes are read only after the using block
            // closes.
            using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
            {
                gZipStream.Write(buffer, 0, buffer.Length);
            }

            memoryStream.Position = 0;
            var compressedData = new byte[memoryStream.Length];
            memoryStream.Read(compressedData, 0, compressedData.Length);

            // Bytes 0-3 carry buffer.Length, the uncompressed size, not the compressed size; for
            // "abc" on a little-endian machine they are 03 00 00 00.
            var gZipBuffer = new byte[compressedData.Length + 4];
            Buffer.BlockCopy(compressedData, 0, gZipBuffer, 4, compressedData.Length);
            Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gZipBuffer, 0, 4);

            return Convert.ToBase64String(gZipBuffer);
        }

        public static string DecompressString(string compressedText)
        {
            byte[] gZipBuffer = Convert.FromBase64String(compressedText);
            byte[] swBuffer = DecompressString(gZipBuffer);
            return Encoding.UTF8.GetString(swBuffer);
        }
        public static byte[] DecompressString(byte[] gZipBuffer)
        {
            using (var memoryStream = new MemoryStream())
            {
                // The prefix sets the output size. A shorter stream leaves trailing zero bytes, a
                // longer one is cut at dataLength, a negative prefix throws, and input under four
                // bytes throws in ToInt32.
                int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
                memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

                var buffer = new byte[dataLength];

                memoryStream.Position = 0;
                using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                {
                    // Read may return fewer bytes than asked, so it is called until the buffer is full
                    // or the stream ends.
                    int read = 0, count;
                    while (read < buffer.Length && (count = gZipStream.Read(buffer, read, buffer.Length - read)) > 0)
                        read += count;
                }

                return buffer;
            }
        }

        public static string DecompressZipString(string compressedText)
        {
            byte[] zippedBuffer = Convert.FromBase64String(compressedText);
            byte[] swBuffer = DecompressZipString(zippedBuffer);
            if (swBuffer == null)
            {
                return null;
            }
            return Encoding.UTF8.GetString(swBuffer);
        }

        public static byte[] DecompressZipString(byte[] zippedBuffer)
        {
            using (var memoryStream = new MemoryStream(zippedBuffer))
            {
                using (var archive = new ZipArchive(memoryStream))
                {
                    // Only the first entry is read. An archive with no entries returns null, which
                    // the string overload passes on as null.
                    var zipEntry = archive.Entries.FirstOrDefault();
                    if(zipEntry == null)
                    {
                        return null;
                    }

                    using (var stream = zipEntry.Open())
                    using (var reader = new MemoryStream())
                    {
                        stream.CopyTo(reader);
                        return reader.ToArray();
                    }
                }
            }
        }
    }
}
