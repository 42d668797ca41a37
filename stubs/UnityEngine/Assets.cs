// Stand-in for the Unity engine's assets the game uses: Texture, Texture2D, Sprite, AudioClip, TextAsset, Material.
// Blank placeholders that keep their sizes and bytes; nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5,
        DXT1 = 10
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }

        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private byte[] _image;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
        {
        }

        /// <summary>
        /// The format and mip chain are ignored, and only the size is kept. Unity allocates pixel
        /// data in the requested format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Takes a PNG or JPEG file's bytes: the texture gets the image's size and keeps the bytes. Other data
        /// leaves an 8x8 texture and returns false.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data != null && (TryReadPngSize(data, out int w, out int h) || TryReadJpegSize(data, out w, out h)))
            {
                width = w;
                height = h;
                _image = data;
                return true;
            }
            width = 8;
            height = 8;
            _image = null;
            return false;
        }

        /// <summary>Nothing is drawn, so the screen read is blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // After a screen read, EncodeToPNG returns only a blank PNG.
            _image = null;
        }

        /// <summary>
        /// Empty, because there are no pixels to upload to the GPU as Unity does.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>The loaded PNG file, else a blank (transparent) PNG of the texture's size.</summary>
        public byte[] EncodeToPNG()
        {
            if (_image != null && TryReadPngSize(_image, out int w, out int h))
            {
                // A loaded PNG comes back byte for byte, where Unity re-encodes its pixels. A
                // loaded JPEG falls through to a blank PNG, where Unity encodes the decoded image.
                return (byte[])_image.Clone();
            }
            return BlankPng(width, height);
        }

        private static bool TryReadPngSize(byte[] data, out int w, out int h)
        {
            w = 0;
            h = 0;
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data.Length < 24)
            {
                return false;
            }
            for (int i = 0; i < signature.Length; i++)
            {
                if (data[i] != signature[i])
                {
                    return false;
                }
            }
            w = ReadInt32BigEndian(data, 16);
            h = ReadInt32BigEndian(data, 20);
            return w > 0 && h > 0;
        }

        /// <summary>Walks the JPEG markers to the frame header (SOF0-SOF15 less DHT, JPG and DAC).</summary>
        private static bool TryReadJpegSize(byte[] data, out int w, out int h)
        {
            w = 0;
            h = 0;
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
            {
                return false;
            }
            int pos = 2;
            while (pos + 9 < data.Length)
            {
                if (data[pos] != 0xFF)
                {
                    return false;
                }
                byte marker = data[pos + 1];
                int length = (data[pos + 2] << 8) | data[pos + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = (data[pos + 5] << 8) | data[pos + 6];
                    w = (data[pos + 7] << 8) | data[pos + 8];
                    return w > 0 && h > 0;
                }
                pos += 2 + length;
            }
            return false;
        }

        private static int ReadInt32BigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }

        #region PNG writing

        private static byte[] BlankPng(int w, int h)
        {
            w = Math.Max(1, w);
            h = Math.Max(1, h);
            using (var file = new MemoryStream())
            {
                file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                var header = new byte[13];
                WriteInt32BigEndian(header, 0, w);
                WriteInt32BigEndian(header, 4, h);
                header[8] = 8; // bits per channel
                header[9] = 6; // RGBA
                WriteChunk(file, "IHDR", header);
                using (var pixels = new MemoryStream())
                {
                    using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                    {
                        // each row: filter byte 0, then w transparent RGBA pixels
                        var row = new byte[1 + w * 4];
                        for (int y = 0; y < h; y++)
                        {
                            zlib.Write(row, 0, row.Length);
                        }
                    }
                    WriteChunk(file, "IDAT", pixels.ToArray());
                }
                WriteChunk(file, "IEND", new byte[0]);
                return file.ToArray();
            }
        }

        private static void WriteChunk(Stream file, string type, byte[] data)
        {
            var length = new byte[4];
            WriteInt32BigEndian(length, 0, data.Length);
            file.Write(length, 0, 4);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            file.Write(typeBytes, 0, 4);
            file.Write(data, 0, data.Length);
            uint crc = Crc32(Crc32(0xFFFFFFFFu, typeBytes), data) ^ 0xFFFFFFFFu;
            var crcBytes = new byte[4];
            WriteInt32BigEndian(crcBytes, 0, (int)crc);
            file.Write(crcBytes, 0, 4);
        }

        private static uint Crc32(uint crc, byte[] data)
        {
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc;
        }

        private static void WriteInt32BigEndian(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        #endregion
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
        }
    }

    public class AudioClip : Object
    {
        public AudioClip()
        {
        }

        /// <summary>Stand-in only: a silent clip that lasts the given seconds.</summary>
        public AudioClip(float length)
        {
            this.length = length;
        }

        public float length { get; }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            this.text = text ?? string.Empty;
        }

        public string text { get; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();

        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public Vector2 GetTextureOffset(string name)
        {
            return _offsets.TryGetValue(name, out Vector2 offset) ? offset : Vector2.zero;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            _offsets[name] = value;
        }
    }
}
