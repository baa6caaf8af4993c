// Stand-in for the Unity engine's RenderTexture: a texture cameras and Graphics.Blit draw into.
// It keeps a real pixel buffer (cleared to transparent black) so ReadPixels and Blit move real
// values; nothing is rendered into it. RenderTextureFormat and RenderTextureReadWrite go with it.
using System;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private static RenderTexture s_active;

        private Color[] m_pixels;
        private bool m_created;

        private RenderTexture() : this(256, 256, 0) { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            m_width = width;
            m_height = height;
            this.depth = depth;
            this.format = format == RenderTextureFormat.Default ? RenderTextureFormat.ARGB32 : format;
            // Default counts as sRGB here whatever the project's color space, whereas in Unity
            // Default gives a linear, non-sRGB texture in a gamma-space project.
            sRGB = readWrite != RenderTextureReadWrite.Linear;
        }

        public static RenderTexture active { get { return s_active; } set { s_active = value; } }

        public override int width
        {
            get { return m_width; }
            set { if (value != m_width) { m_width = value; m_pixels = null; } }
        }

        public override int height
        {
            get { return m_height; }
            set { if (value != m_height) { m_height = value; m_pixels = null; } }
        }

        public int depth { get; set; }

        public RenderTextureFormat format { get; set; }

        public bool sRGB { get; private set; }

        public int antiAliasing { get; set; } = 1;

        public bool autoGenerateMips { get; set; } = true;

        public bool useMipMap { get; set; }

        public bool Create()
        {
            m_created = true;
            Pixels();
            return true;
        }

        public bool IsCreated() { return m_created; }

        public void Release()
        {
            m_created = false;
            m_pixels = null;
        }

        public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 1); }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 1); }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return GetTemporary(width, height, depthBuffer, format, RenderTextureReadWrite.Default, 1); }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) { return GetTemporary(width, height, depthBuffer, format, readWrite, 1); }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
        {
            // Each call makes a new texture here, while Unity's GetTemporary hands back a pooled
            // texture with matching settings when one is free.
            RenderTexture created = new RenderTexture(width, height, depthBuffer, format, readWrite);
            created.antiAliasing = antiAliasing;
            created.name = "TempBuffer";
            created.Create();
            return created;
        }

        internal Color[] Pixels()
        {
            if (m_pixels == null || m_pixels.Length != m_width * m_height) m_pixels = new Color[Math.Max(0, m_width * m_height)];
            return m_pixels;
        }

        internal Color ReadPixel(int x, int y)
        {
            if (x < 0 || y < 0 || x >= m_width || y >= m_height) return new Color(0f, 0f, 0f, 0f);
            return Pixels()[y * m_width + x];
        }

        internal void Fill(Color c)
        {
            Color[] pixels = Pixels();
            for (int i = 0; i < pixels.Length; ++i) pixels[i] = c;
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Shadowmap = 3,
        RGB565 = 4,
        ARGB4444 = 5,
        ARGB1555 = 6,
        Default = 7,
        ARGB2101010 = 8,
        DefaultHDR = 9,
        ARGB64 = 10,
        ARGBFloat = 11,
        RGFloat = 12,
        RGHalf = 13,
        RFloat = 14,
        RHalf = 15,
        R8 = 16,
        ARGBInt = 17,
        RGInt = 18,
        RInt = 19,
        BGRA32 = 20
    }

    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1,
        sRGB = 2
    }
}
