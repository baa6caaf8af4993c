// Part of the Unity engine stand-in: the PNG writing and reading behind Texture2D.EncodeToPNG and
// LoadImage. Writes 8-bit RGBA; reads non-interlaced greyscale, RGB, palette and alpha images.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class PngCodec
    {
        private static readonly byte[] s_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] s_crcTable;

        // PNG rows run top to bottom; texture rows run bottom to top.
        internal static byte[] Encode(Color[] pixels, int width, int height)
        {
            byte[] raw = new byte[height * (width * 4 + 1)];
            int p = 0;
            for (int y = height - 1; y >= 0; --y)
            {
                raw[p++] = 0;
                for (int x = 0; x < width; ++x)
                {
                    Color c = pixels[y * width + x];
                    raw[p++] = ToByte(c.r);
                    raw[p++] = ToByte(c.g);
                    raw[p++] = ToByte(c.b);
                    raw[p++] = ToByte(c.a);
                }
            }

            MemoryStream output = new MemoryStream();
            output.Write(s_signature, 0, s_signature.Length);
            byte[] header = new byte[13];
            WriteUInt(header, 0, (uint)width);
            WriteUInt(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(output, "IHDR", header);
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                z.Write(raw, 0, raw.Length);
            }
            WriteChunk(output, "IDAT", compressed.ToArray());
            WriteChunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        private static byte ToByte(float v)
        {
            if (v <= 0f) return 0;
            if (v >= 1f) return 255;
            return (byte)Math.Round(v * 255f);
        }

        // Returns null when the data is not a PNG this reader understands.
        internal static Color[] Decode(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            // JPEG data, which Unity's LoadImage also reads, gives null here like any other
            // non-PNG data.
            if (data == null || data.Length < 8) return null;
            for (int i = 0; i < 8; ++i) if (data[i] != s_signature[i]) return null;
            try
            {
                return DecodeChunks(data, out width, out height);
            }
            catch (Exception)
            {
                width = 0;
                height = 0;
                return null;
            }
        }

        private static Color[] DecodeChunks(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            int bitDepth = 0, colorType = 0, interlace = 0;
            byte[] palette = null;
            byte[] transparency = null;
            MemoryStream idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int length = (int)ReadUInt(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                int start = pos + 8;
                if (type == "IHDR")
                {
                    width = (int)ReadUInt(data, start);
                    height = (int)ReadUInt(data, start + 4);
                    bitDepth = data[start + 8];
                    colorType = data[start + 9];
                    interlace = data[start + 12];
                }
                else if (type == "PLTE")
                {
                    palette = new byte[length];
                    Array.Copy(data, start, palette, 0, length);
                }
                else if (type == "tRNS")
                {
                    transparency = new byte[length];
                    Array.Copy(data, start, transparency, 0, length);
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, start, length);
                }
                else if (type == "IEND")
                {
                    break;
                }
                pos = start + length + 4;
            }
            if (width <= 0 || height <= 0 || interlace != 0) return null;

            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return null;
            }
            int bitsPerPixel = channels * bitDepth;
            int stride = (width * bitsPerPixel + 7) / 8;
            int bytesPerPixel = Math.Max(1, bitsPerPixel / 8);

            idat.Position = 0;
            MemoryStream inflated = new MemoryStream();
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                z.CopyTo(inflated);
            }
            byte[] raw = inflated.ToArray();
            if (raw.Length < height * (stride + 1)) return null;

            byte[] previous = new byte[stride];
            byte[] row = new byte[stride];
            Color[] pixels = new Color[width * height];
            int maxValue = (1 << bitDepth) - 1;
            for (int y = 0; y < height; ++y)
            {
                int rowStart = y * (stride + 1);
                int filter = raw[rowStart];
                Array.Copy(raw, rowStart + 1, row, 0, stride);
                Unfilter(filter, row, previous, bytesPerPixel);
                int ty = height - 1 - y;
                for (int x = 0; x < width; ++x)
                {
                    float r, g, b, a = 1f;
                    if (colorType == 3)
                    {
                        int index = Sample(row, x, bitDepth);
                        r = palette[index * 3] / 255f;
                        g = palette[index * 3 + 1] / 255f;
                        b = palette[index * 3 + 2] / 255f;
                        if (transparency != null && index < transparency.Length) a = transparency[index] / 255f;
                    }
                    else
                    {
                        float[] v = new float[channels];
                        for (int c = 0; c < channels; ++c) v[c] = (float)Sample(row, x * channels + c, bitDepth) / maxValue;
                        if (channels <= 2)
                        {
                            r = g = b = v[0];
                            if (channels == 2) a = v[1];
                        }
                        else
                        {
                            r = v[0];
                            g = v[1];
                            b = v[2];
                            if (channels == 4) a = v[3];
                        }
                    }
                    pixels[ty * width + x] = new Color(r, g, b, a);
                }
                byte[] swap = previous;
                previous = row;
                row = swap;
            }
            return pixels;
        }

        // The index-th sample of a row, of bitDepth bits.
        private static int Sample(byte[] row, int index, int bitDepth)
        {
            switch (bitDepth)
            {
                case 8: return row[index];
                case 16: return (row[index * 2] << 8) | row[index * 2 + 1];
                default:
                {
                    int bit = index * bitDepth;
                    int shift = 8 - bitDepth - (bit % 8);
                    return (row[bit / 8] >> shift) & ((1 << bitDepth) - 1);
                }
            }
        }

        private static void Unfilter(int filter, byte[] row, byte[] previous, int bpp)
        {
            for (int i = 0; i < row.Length; ++i)
            {
                int left = i >= bpp ? row[i - bpp] : 0;
                int up = previous[i];
                int upLeft = i >= bpp ? previous[i - bpp] : 0;
                int add;
                switch (filter)
                {
                    case 1: add = left; break;
                    case 2: add = up; break;
                    case 3: add = (left + up) / 2; break;
                    case 4: add = Paeth(left, up, upLeft); break;
                    default: add = 0; break;
                }
                row[i] = (byte)(row[i] + add);
            }
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc) return a;
            return pb <= pc ? b : c;
        }

        private static void WriteChunk(Stream output, string type, byte[] body)
        {
            byte[] lengthBytes = new byte[4];
            WriteUInt(lengthBytes, 0, (uint)body.Length);
            output.Write(lengthBytes, 0, 4);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            output.Write(typeBytes, 0, 4);
            output.Write(body, 0, body.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, typeBytes), body) ^ 0xFFFFFFFFu;
            byte[] crcBytes = new byte[4];
            WriteUInt(crcBytes, 0, crc);
            output.Write(crcBytes, 0, 4);
        }

        // The standard CRC-32 of some bytes (also used for Animator.StringToHash).
        internal static uint Crc32(byte[] bytes) { return Crc(0xFFFFFFFFu, bytes) ^ 0xFFFFFFFFu; }

        private static uint Crc(uint crc, byte[] bytes)
        {
            if (s_crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; ++n)
                {
                    uint c = n;
                    for (int k = 0; k < 8; ++k) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                s_crcTable = table;
            }
            foreach (byte b in bytes) crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        private static void WriteUInt(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint ReadUInt(byte[] buffer, int offset)
        {
            return ((uint)buffer[offset] << 24) | ((uint)buffer[offset + 1] << 16) | ((uint)buffer[offset + 2] << 8) | buffer[offset + 3];
        }
    }
}
