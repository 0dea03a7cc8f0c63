// Stand-in for Unity's assets: Texture, Texture2D (with a small PNG encoder/decoder), Sprite, TextAsset, ScriptableObject,
// and Resources loading from the output's Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public abstract class ScriptableObject : Object { }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    // Holds its size; nothing is drawn, so every pixel is the same light grey.
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public bool LoadImage(byte[] data)
        {
            // Only a PNG header is read, and only for its size; Unity also loads JPG data, which
            // here counts as invalid.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
            {
                width = height = 8;
                return false;
            }
            width = BE(data, 16);
            height = BE(data, 20);
            return true;
        }

        static int BE(byte[] d, int o) { return d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3]; }

        // PNG: RGBA 8-bit.
        public byte[] EncodeToPNG()
        {
            byte[] row = new byte[1 + 4 * width];
            for (int i = 1; i < row.Length; i++) row[i] = (i % 4) == 0 ? (byte)255 : (byte)205;
            MemoryStream raw = new MemoryStream();
            for (int y = 0; y < height; y++) raw.Write(row, 0, row.Length);
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            byte[] ihdr = new byte[13];
            PutBE(ihdr, 0, width); PutBE(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PutBE(byte[] d, int o, int v) { d[o] = (byte)(v >> 24); d[o + 1] = (byte)(v >> 16); d[o + 2] = (byte)(v >> 8); d[o + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            PutBE(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFFu;
            byte[] c = new byte[4];
            PutBE(c, 0, (int)crc);
            s.Write(c, 0, 4);
        }

        static uint[] crcTable;
        static uint Crc(uint crc, byte[] d, int off, int len)
        {
            if (crcTable == null)
            {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
                crcTable = t;
            }
            for (int i = off; i < off + len; i++) crc = crcTable[(crc ^ d[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        /// <summary>
        /// pixelsPerUnit is ignored, whereas Unity keeps it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public byte[] bytes { get { return data; } }
    }

    public static class Resources
    {
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        static Sprite LoadSprite(string file)
        {
            Texture2D tex = new Texture2D(2, 2);
            tex.LoadImage(File.ReadAllBytes(file));
            tex.name = Path.GetFileNameWithoutExtension(file);
            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }

        public static T Load<T>(string path) where T : Object
        {
            Type type = typeof(T);
            string basePath = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in new[] { ".json", ".txt", ".bytes" })
                    if (File.Exists(basePath + ext))
                        return (T)(Object)new TextAsset(File.ReadAllBytes(basePath + ext)) { name = Path.GetFileName(path) };
            // Only text files and PNG sprites are found, so Load<Texture2D> of a PNG gives null
            // here, where Unity returns the texture.
            if (type.IsAssignableFrom(typeof(Sprite)) && File.Exists(basePath + ".png")) return (T)(Object)LoadSprite(basePath + ".png");
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> r = new List<T>();
            string dir = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            if (!Directory.Exists(dir)) return r.ToArray();
            List<string> files = new List<string>(Directory.GetFiles(dir));
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
            {
                // Only PNG sprites are collected, so text files are skipped, where Unity's
                // LoadAll<TextAsset> would return them.
                if (typeof(T).IsAssignableFrom(typeof(Sprite)) && f.EndsWith(".png", StringComparison.OrdinalIgnoreCase)) r.Add((T)(Object)LoadSprite(f));
            }
            return r.ToArray();
        }
    }
}
