// Stand-in for the Cinemachine camera package's LensSettings: the lens values a virtual camera
// carries (field of view, orthographic size, clip planes, dutch angle).
using System;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
        public float OrthographicSize;
        public float NearClipPlane;
        public float FarClipPlane;
        public float Dutch;

        public static LensSettings Default
        {
            get
            {
                LensSettings lens = new LensSettings();
                lens.FieldOfView = 40f;
                lens.OrthographicSize = 10f;
                lens.NearClipPlane = 0.1f;
                lens.FarClipPlane = 5000f;
                lens.Dutch = 0f;
                return lens;
            }
        }
    }
}
