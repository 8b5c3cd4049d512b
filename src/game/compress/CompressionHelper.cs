/*
 * Gzip-compresses and decompresses byte arrays in memory, and the static USE_COMPRESSION switch
 * turns both directions into pass-throughs. If either direction throws, it returns the input array
 * unchanged, so from the return value alone a caller cannot tell a failed round trip from a real
 * one.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace game.compress
{
    public static class CompressionHelper
    {
        public static bool USE_COMPRESSION = true;

        public static byte[] Compress(byte[] data)
        {
            if (!USE_COMPRESSION)
            {
                return data;
            }
            try
            {
                using (MemoryStream output = new MemoryStream())
                {
                    using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
                    {
                        gzip.Write(data, 0, data.Length);
                    }
                    // ToArray runs after the GZipStream has been disposed, because disposing
                    // flushes the final compressed block and the gzip footer into output.
                    return output.ToArray();
                }
            }
            catch (Exception)
            {
                return data;
            }
        }

        public static byte[] Decompress(byte[] data)
        {
            if (!USE_COMPRESSION)
            {
                return data;
            }
            try
            {
                using (MemoryStream output = new MemoryStream())
                {
                    using (MemoryStream input = new MemoryStream(data))
                    {
                        using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
                        {
                            gzip.CopyTo(output);
                        }
                    }
                    // Disposing the GZipStream also disposes input, but output stays open until
                    // ToArray has read it.
                    return output.ToArray();
                }
            }
            catch (Exception)
            {
                return data;
            }
        }
    }
}
