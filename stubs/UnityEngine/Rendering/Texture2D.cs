// Stand-in for the Unity engine's Texture2D: an image that keeps real pixels (row 0 is the bottom
// row), read and written with GetPixel(s)/SetPixel(s), copied from RenderTexture.active by
// ReadPixels, and saved to or loaded from PNG bytes.
using System;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private Color[] m_pixels;
        private TextureFormat m_format;
        private bool m_readable = true;

        private Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        /// <summary>
        /// mipChain and linear are ignored here: no mip levels are made, whereas Unity builds a mip
        /// chain when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions cannot be negative.");
            m_width = width;
            m_height = height;
            m_format = textureFormat;
            m_pixels = new Color[width * height];
        }

        public TextureFormat format { get { return m_format; } }

        public bool isReadable { get { return m_readable; } }

        // Rounds a colour to what this format can hold.
        private Color Store(Color c)
        {
            switch (m_format)
            {
                case TextureFormat.RHalf:
                case TextureFormat.RGHalf:
                case TextureFormat.RGBAHalf:
                case TextureFormat.RFloat:
                case TextureFormat.RGFloat:
                case TextureFormat.RGBAFloat:
                    return c;
            }
            // Every format not listed above is rounded to 1/255 steps, so RGB565, R16 and the 4444
            // formats keep a different precision here than in Unity, which stores them with 4 to 6
            // bits per channel (16 for R16).
            c = new Color(Quantize(c.r), Quantize(c.g), Quantize(c.b), Quantize(c.a));
            if (m_format == TextureFormat.RGB24 || m_format == TextureFormat.RGB565 || m_format == TextureFormat.DXT1) c.a = 1f;
            return c;
        }

        private static float Quantize(float v)
        {
            if (v <= 0f) return 0f;
            if (v >= 1f) return 1f;
            return (float)Math.Round(v * 255f) / 255f;
        }

        private void CheckReadable()
        {
            // This stub throws InvalidOperationException, whereas Unity throws UnityException when
            // a script reads or writes a texture that is not readable.
            if (!m_readable) throw new InvalidOperationException("Texture '" + name + "' is not readable.");
        }

        public Color GetPixel(int x, int y)
        {
            CheckReadable();
            if (m_pixels.Length == 0) return new Color(0f, 0f, 0f, 0f);
            x = Wrap(x, m_width, wrapMode);
            y = Wrap(y, m_height, wrapMode);
            return m_pixels[y * m_width + x];
        }

        /// <summary>
        /// The mip level is ignored and the full-size pixels are read, as in every mip-level
        /// overload below, whereas Unity reads or writes the given level of its mip chain.
        /// </summary>
        public Color GetPixel(int x, int y, int mipLevel) { return GetPixel(x, y); }

        // u and v are 0..1 across the image; pixel centres sit at (i + 0.5) / size.
        public Color GetPixelBilinear(float u, float v)
        {
            CheckReadable();
            if (m_pixels.Length == 0) return new Color(0f, 0f, 0f, 0f);
            float fx = u * m_width - 0.5f;
            float fy = v * m_height - 0.5f;
            int x0 = (int)Math.Floor(fx);
            int y0 = (int)Math.Floor(fy);
            float tx = fx - x0;
            float ty = fy - y0;
            Color c00 = GetPixel(x0, y0);
            Color c10 = GetPixel(x0 + 1, y0);
            Color c01 = GetPixel(x0, y0 + 1);
            Color c11 = GetPixel(x0 + 1, y0 + 1);
            Color bottom = Color.LerpUnclamped(c00, c10, tx);
            Color top = Color.LerpUnclamped(c01, c11, tx);
            return Color.LerpUnclamped(bottom, top, ty);
        }

        public Color GetPixelBilinear(float u, float v, int mipLevel) { return GetPixelBilinear(u, v); }

        public void SetPixel(int x, int y, Color color)
        {
            CheckReadable();
            if (m_pixels.Length == 0) return;
            x = Wrap(x, m_width, wrapMode);
            y = Wrap(y, m_height, wrapMode);
            m_pixels[y * m_width + x] = Store(color);
        }

        public void SetPixel(int x, int y, Color color, int mipLevel) { SetPixel(x, y, color); }

        public Color[] GetPixels()
        {
            CheckReadable();
            return (Color[])m_pixels.Clone();
        }

        public Color[] GetPixels(int miplevel) { return GetPixels(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckReadable();
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; ++j)
            {
                Array.Copy(m_pixels, (y + j) * m_width + x, result, j * blockWidth, blockWidth);
            }
            return result;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel) { return GetPixels(x, y, blockWidth, blockHeight); }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_width, m_height, colors); }

        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckReadable();
            if (colors == null) throw new ArgumentNullException("colors");
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; ++j)
            {
                for (int i = 0; i < blockWidth; ++i)
                {
                    m_pixels[(y + j) * m_width + x + i] = Store(colors[j * blockWidth + i]);
                }
            }
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel) { SetPixels(x, y, blockWidth, blockHeight, colors); }

        public Color32[] GetPixels32()
        {
            CheckReadable();
            Color32[] result = new Color32[m_pixels.Length];
            for (int i = 0; i < m_pixels.Length; ++i) result[i] = m_pixels[i];
            return result;
        }

        public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }

        public void SetPixels32(Color32[] colors)
        {
            CheckReadable();
            if (colors == null) throw new ArgumentNullException("colors");
            if (colors.Length < m_pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < m_pixels.Length; ++i) m_pixels[i] = Store(colors[i]);
        }

        public void SetPixels32(Color32[] colors, int miplevel) { SetPixels32(colors); }

        private void CheckBlock(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_width || y + blockHeight > m_height)
            {
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + ", " + y + ", " + blockWidth + ", " + blockHeight
                    + ") for a " + m_width + "x" + m_height + " texture.");
            }
        }

        // Pixels are already "uploaded"; Apply only matters for makeNoLongerReadable.
        public void Apply() { Apply(true, false); }

        public void Apply(bool updateMipmaps) { Apply(updateMipmaps, false); }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
            if (makeNoLongerReadable) m_readable = false;
        }

        public bool Resize(int width, int height)
        {
            m_width = width;
            m_height = height;
            m_pixels = new Color[width * height];
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            m_format = format;
            return Resize(width, height);
        }

        // Copies a block of RenderTexture.active into this texture at (destX, destY). With no active
        // render texture the "screen" is read, and it holds nothing but black.
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            CheckReadable();
            RenderTexture from = RenderTexture.active;
            int sx = (int)source.x;
            int sy = (int)source.y;
            int w = (int)source.width;
            int h = (int)source.height;
            for (int j = 0; j < h; ++j)
            {
                for (int i = 0; i < w; ++i)
                {
                    int dx = destX + i;
                    int dy = destY + j;
                    if (dx < 0 || dy < 0 || dx >= m_width || dy >= m_height) continue;
                    Color c = from != null ? from.ReadPixel(sx + i, sy + j) : new Color(0f, 0f, 0f, 1f);
                    m_pixels[dy * m_width + dx] = Store(c);
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            CheckReadable();
            return PngCodec.Encode(m_pixels, m_width, m_height);
        }

        // Only PNG data is understood; anything else leaves the texture as it was and returns false.
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        /// <summary>
        /// Unity's LoadImage also accepts JPG data, but this stub returns false for it.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            int w, h;
            Color[] pixels = PngCodec.Decode(data, out w, out h);
            if (pixels == null) return false;
            m_width = w;
            m_height = h;
            if (m_format != TextureFormat.RGBA32 && m_format != TextureFormat.ARGB32 && m_format != TextureFormat.RGB24) m_format = TextureFormat.RGBA32;
            m_pixels = pixels;
            for (int i = 0; i < m_pixels.Length; ++i) m_pixels[i] = Store(m_pixels[i]);
            m_readable = !markNonReadable;
            return true;
        }

        internal Color ReadPixel(int x, int y)
        {
            if (x < 0 || y < 0 || x >= m_width || y >= m_height) return new Color(0f, 0f, 0f, 0f);
            return m_pixels[y * m_width + x];
        }
    }
}
