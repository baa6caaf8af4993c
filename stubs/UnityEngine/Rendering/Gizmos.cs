// Stand-in for the Unity engine's Gizmos: editor debug drawing. The colour and matrix are kept;
// nothing is drawn.
namespace UnityEngine
{
    /// <summary>
    /// The Draw methods ignore every argument and never read color or matrix.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawRay(Vector3 from, Vector3 direction) { }

        public static void DrawRay(Ray r) { }

        public static void DrawSphere(Vector3 center, float radius) { }

        public static void DrawWireSphere(Vector3 center, float radius) { }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }

        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation) { }

        public static void DrawIcon(Vector3 center, string name) { }

        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
}
