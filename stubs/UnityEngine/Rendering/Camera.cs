// Stand-in for the Unity engine's Camera: keeps its settings and does the usual point conversions
// (world, viewport, screen) with a standard perspective or orthographic projection. The screen is
// Screen.width x Screen.height, or the target texture's size. Render only clears the target.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Builds the view matrix from the transform, and computes the projection matrix on each read
    /// unless one was assigned. pixelRect scales the normalized rect by the screen or target
    /// texture size. aspect is derived from pixelRect, and both projections read aspect, so a
    /// change to the screen size, target texture or rect changes later conversions. main and
    /// allCameras see only active, enabled cameras, sorted by depth.
    /// </summary>
    public class Camera : Behaviour
    {
        private float m_aspect = -1f;
        private Matrix4x4? m_projection;
        private Matrix4x4? m_worldToCamera;

        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float depth { get; set; }

        public int cullingMask { get; set; } = -1;

        public int eventMask { get; set; } = -1;

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public Color backgroundColor { get; set; } = new Color(0.1921569f, 0.3019608f, 0.4745098f, 0f);

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public RenderTexture targetTexture { get; set; }

        public int targetDisplay { get; set; }

        public bool allowHDR { get; set; } = true;

        public bool allowMSAA { get; set; } = true;

        public bool useOcclusionCulling { get; set; } = true;

        public DepthTextureMode depthTextureMode { get; set; }

        public float[] layerCullDistances { get; set; } = new float[32];

        public bool layerCullSpherical { get; set; }

        public static Camera current { get; private set; }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get { return Live().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        public static Camera[] allCameras { get { return Live().ToArray(); } }

        public static int GetAllCameras(Camera[] cameras)
        {
            Camera[] all = allCameras;
            int count = Math.Min(cameras.Length, all.Length);
            Array.Copy(all, cameras, count);
            return count;
        }

        private static IEnumerable<Camera> Live()
        {
            return FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).OrderBy(c => c.depth);
        }

        private float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }

        private float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public Rect pixelRect
        {
            get
            {
                Rect r = rect;
                return new Rect(r.x * TargetWidth, r.y * TargetHeight, r.width * TargetWidth, r.height * TargetHeight);
            }
            set
            {
                float w = TargetWidth, h = TargetHeight;
                rect = new Rect(w == 0f ? 0f : value.x / w, h == 0f ? 0f : value.y / h, w == 0f ? 0f : value.width / w, h == 0f ? 0f : value.height / h);
            }
        }

        // Width over height of the view, unless set explicitly (until ResetAspect).
        public float aspect
        {
            get
            {
                if (m_aspect > 0f) return m_aspect;
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { m_aspect = value; }
        }

        public void ResetAspect() { m_aspect = -1f; }

        // Camera space looks down -Z, as in Unity; the transform's scale is ignored.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (m_worldToCamera.HasValue) return m_worldToCamera.Value;
                Transform t = transform;
                return Matrix4x4.TRS(t.position, t.rotation, new Vector3(1f, 1f, -1f)).inverse;
            }
            set { m_worldToCamera = value; }
        }

        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_projection.HasValue) return m_projection.Value;
                return orthographic ? Orthographic() : Perspective();
            }
            set { m_projection = value; }
        }

        private Matrix4x4 Perspective()
        {
            float n = nearClipPlane, f = farClipPlane;
            float cot = 1f / (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0);
            Matrix4x4 m = Matrix4x4.zero;
            m.m00 = cot / aspect;
            m.m11 = cot;
            m.m22 = -(f + n) / (f - n);
            m.m23 = -2f * f * n / (f - n);
            m.m32 = -1f;
            return m;
        }

        private Matrix4x4 Orthographic()
        {
            float n = nearClipPlane, f = farClipPlane;
            float halfHeight = orthographicSize, halfWidth = orthographicSize * aspect;
            Matrix4x4 m = Matrix4x4.zero;
            m.m00 = 1f / halfWidth;
            m.m11 = 1f / halfHeight;
            m.m22 = -2f / (f - n);
            m.m23 = -(f + n) / (f - n);
            m.m33 = 1f;
            return m;
        }

        // Viewport x and y run 0..1 across the camera's rect; z is the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            float w = clip.w == 0f ? 1e-7f : clip.w;
            return new Vector3(clip.x / w * 0.5f + 0.5f, clip.y / w * 0.5f + 0.5f, -view.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width == 0f ? 0f : (position.x - r.x) / r.width, r.height == 0f ? 0f : (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 near, far;
            ViewportSegment(position, out near, out far);
            float t = far.z == near.z ? 0f : (-position.z - near.z) / (far.z - near.z);
            return cameraToWorldMatrix.MultiplyPoint3x4(near + (far - near) * t);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        // Starts on the near plane and points away from the camera through the given point.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near, far;
            ViewportSegment(position, out near, out far);
            Matrix4x4 toWorld = cameraToWorldMatrix;
            Vector3 a = toWorld.MultiplyPoint3x4(near);
            Vector3 b = toWorld.MultiplyPoint3x4(far);
            return new Ray(a, (b - a).normalized);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        // The camera-space points on the near and far planes that project to a viewport point.
        private void ViewportSegment(Vector3 viewport, out Vector3 near, out Vector3 far)
        {
            Matrix4x4 inverse = projectionMatrix.inverse;
            float x = viewport.x * 2f - 1f, y = viewport.y * 2f - 1f;
            near = Unproject(inverse, new Vector4(x, y, -1f, 1f));
            far = Unproject(inverse, new Vector4(x, y, 1f, 1f));
        }

        private static Vector3 Unproject(Matrix4x4 inverse, Vector4 ndc)
        {
            Vector4 v = inverse * ndc;
            float w = v.w == 0f ? 1e-7f : v.w;
            return new Vector3(v.x / w, v.y / w, v.z / w);
        }

        // Nothing is drawn: a colour or skybox clear fills the target texture with the background colour.
        public void Render()
        {
            Camera previous = current;
            current = this;
            if (targetTexture != null && (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox))
            {
                targetTexture.Fill(backgroundColor);
            }
            current = previous;
        }

        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            depth = other.depth;
            cullingMask = other.cullingMask;
            eventMask = other.eventMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            rect = other.rect;
            targetTexture = other.targetTexture;
            targetDisplay = other.targetDisplay;
            allowHDR = other.allowHDR;
            allowMSAA = other.allowMSAA;
            useOcclusionCulling = other.useOcclusionCulling;
            depthTextureMode = other.depthTextureMode;
            layerCullDistances = (float[])other.layerCullDistances.Clone();
            layerCullSpherical = other.layerCullSpherical;
            m_aspect = other.m_aspect;
            m_projection = other.m_projection;
            m_worldToCamera = other.m_worldToCamera;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4
    }
}
