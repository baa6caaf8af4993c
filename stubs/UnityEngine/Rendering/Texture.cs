// Stand-in for the Unity engine's Texture: the base of image assets, with their size and sampling
// settings. TextureWrapMode and FilterMode are the sampling settings.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;

        protected Texture() { }

        public virtual int width { get { return m_width; } set { throw new NotSupportedException("The width of this texture cannot be set."); } }

        public virtual int height { get { return m_height; } set { throw new NotSupportedException("The height of this texture cannot be set."); } }

        public TextureWrapMode wrapMode { get; set; }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        // Maps a coordinate outside 0..size-1 back inside, as sampling with this wrap mode would.
        internal static int Wrap(int i, int size, TextureWrapMode mode)
        {
            if (size <= 0) return 0;
            switch (mode)
            {
                case TextureWrapMode.Repeat:
                    i %= size;
                    return i < 0 ? i + size : i;
                case TextureWrapMode.Mirror:
                {
                    int period = size * 2;
                    i %= period;
                    if (i < 0) i += period;
                    return i < size ? i : period - 1 - i;
                }
                case TextureWrapMode.MirrorOnce:
                    if (i < 0) i = -i - 1;
                    return i >= size ? size - 1 : i;
                default:
                    return i < 0 ? 0 : (i >= size ? size - 1 : i);
            }
        }
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }
}
