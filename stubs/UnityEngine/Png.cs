// Stand-in for the Unity engine: the PNG reading and writing behind Texture2D.LoadImage and
// EncodeToPNG (8-bit, non-interlaced PNGs are decoded; others give their size), and a JPEG's size.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    internal static class Png
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] _crcTable;

        private static int BE32(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }

        /// <summary>
        /// Decodes a PNG. Pixels come bottom row first, as Unity stores them. An interlaced or
        /// non-8-bit image gives its size with blank pixels.
        /// </summary>
        internal static bool TryDecode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (data == null || data.Length < 33) return false;
            for (int i = 0; i < 8; i++) if (data[i] != Signature[i]) return false;
            width = BE32(data, 16);
            height = BE32(data, 20);
            int depth = data[24], colorType = data[25], interlace = data[28];
            byte[] palette = null, trns = null;
            MemoryStream idat = new MemoryStream();
            for (int pos = 8; pos + 8 <= data.Length;)
            {
                int len = BE32(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                if (pos + 12 + len > data.Length) break;
                if (type == "PLTE") palette = data.AsSpan(pos + 8, len).ToArray();
                else if (type == "tRNS") trns = data.AsSpan(pos + 8, len).ToArray();
                else if (type == "IDAT") idat.Write(data, pos + 8, len);
                else if (type == "IEND") break;
                pos += 12 + len;
            }
            pixels = new Color32[width * height];
            int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
            // A bit depth other than 8, an interlaced image or an unknown colour type returns true
            // with every pixel left at default (0,0,0,0), transparent black; Unity decodes such
            // PNGs.
            if (depth != 8 || interlace != 0 || channels == 0) return true;

            byte[] raw;
            idat.Position = 0;
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
            using (MemoryStream o = new MemoryStream())
            {
                z.CopyTo(o);
                raw = o.ToArray();
            }
            int stride = width * channels;
            byte[] prev = new byte[stride], cur = new byte[stride];
            for (int y = 0; y < height; y++)
            {
                int off = y * (stride + 1);
                if (off + stride + 1 > raw.Length) break;
                int filter = raw[off];
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= channels ? cur[x - channels] : 0, b = prev[x], c = x >= channels ? prev[x - channels] : 0;
                    int v = raw[off + 1 + x];
                    switch (filter)
                    {
                        case 1: v += a; break;
                        case 2: v += b; break;
                        case 3: v += (a + b) / 2; break;
                        case 4:
                            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                            v += pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                            break;
                    }
                    cur[x] = (byte)v;
                }
                int row = (height - 1 - y) * width;
                for (int x = 0; x < width; x++)
                {
                    int i = x * channels;
                    Color32 px;
                    switch (colorType)
                    {
                        case 0: px = new Color32(cur[i], cur[i], cur[i], 255); break;
                        case 2: px = new Color32(cur[i], cur[i + 1], cur[i + 2], 255); break;
                        case 3:
                            int k = cur[i] * 3;
                            px = palette != null && k + 2 < palette.Length
                                ? new Color32(palette[k], palette[k + 1], palette[k + 2], trns != null && cur[i] < trns.Length ? trns[cur[i]] : (byte)255)
                                : new Color32(0, 0, 0, 255);
                            break;
                        case 4: px = new Color32(cur[i], cur[i], cur[i], cur[i + 1]); break;
                        default: px = new Color32(cur[i], cur[i + 1], cur[i + 2], cur[i + 3]); break;
                    }
                    pixels[row + x] = px;
                }
                byte[] t = prev; prev = cur; cur = t;
            }
            return true;
        }

        /// <summary>The size from a JPEG's start-of-frame marker.</summary>
        internal static bool TryJpegSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
            int pos = 2;
            while (pos + 9 < data.Length)
            {
                if (data[pos] != 0xFF) { pos++; continue; }
                int marker = data[pos + 1];
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { pos += 2; continue; }
                int len = (data[pos + 2] << 8) | data[pos + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = (data[pos + 5] << 8) | data[pos + 6];
                    width = (data[pos + 7] << 8) | data[pos + 8];
                    return true;
                }
                pos += 2 + len;
            }
            return false;
        }

        /// <summary>Writes an 8-bit RGBA PNG, top row first, from pixels stored bottom row first.</summary>
        internal static byte[] Encode(int width, int height, Color32[] pixels)
        {
            MemoryStream png = new MemoryStream();
            png.Write(Signature, 0, 8);
            byte[] ihdr = new byte[13];
            PutBE32(ihdr, 0, width);
            PutBE32(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[width * 4 + 1];
                for (int y = height - 1; y >= 0; y--)
                {
                    row[0] = 0;
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = pixels[y * width + x];
                        int i = 1 + x * 4;
                        row[i] = c.r; row[i + 1] = c.g; row[i + 2] = c.b; row[i + 3] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            Chunk(png, "IDAT", compressed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void PutBE32(byte[] b, int i, int v)
        {
            b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v;
        }

        private static void Chunk(Stream s, string type, byte[] body)
        {
            byte[] head = new byte[8];
            PutBE32(head, 0, body.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), body, 0, body.Length) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            PutBE32(tail, 0, (int)crc);
            s.Write(tail, 0, 4);
        }

        private static uint Crc(uint crc, byte[] b, int start, int count)
        {
            if (_crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                _crcTable = table;
            }
            for (int i = start; i < start + count; i++) crc = _crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }
}
