// Stand-in for Facebook's profile pictures: encodes a blank (light grey, opaque) PNG of the asked size.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Backend
{
    static class Png
    {
        static readonly uint[] Crc = BuildCrc();

        static uint[] BuildCrc()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = Encoding.ASCII.GetBytes(type);
            WriteBE(s, (uint)data.Length);
            s.Write(head);
            s.Write(data);
            uint c = 0xFFFFFFFFu;
            foreach (byte b in head) c = Crc[(c ^ b) & 0xFF] ^ (c >> 8);
            foreach (byte b in data) c = Crc[(c ^ b) & 0xFF] ^ (c >> 8);
            WriteBE(s, c ^ 0xFFFFFFFFu);
        }

        static void WriteBE(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        public static byte[] Blank(int w, int h)
        {
            var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new MemoryStream();
            WriteBE(ihdr, (uint)w); WriteBE(ihdr, (uint)h);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 });   // 8-bit RGBA, no interlace
            Chunk(ms, "IHDR", ihdr.ToArray());
            var raw = new byte[h * (1 + 4 * w)];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = y * (1 + 4 * w) + 1 + 4 * x;
                    raw[i] = raw[i + 1] = raw[i + 2] = 200;
                    raw[i + 3] = 255;
                }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
            Chunk(ms, "IDAT", z.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }
    }
}
