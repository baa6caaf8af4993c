// Stand-in for the Unity engine's NavMeshPath: the corners and status that NavMesh.CalculatePath fills in.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public sealed class NavMeshPath
    {
        private Vector3[] m_corners = new Vector3[0];

        public Vector3[] corners { get { return (Vector3[])m_corners.Clone(); } }

        public NavMeshPathStatus status { get; private set; } = NavMeshPathStatus.PathInvalid;

        internal void SetCorners(Vector3[] points, NavMeshPathStatus pathStatus)
        {
            m_corners = points;
            status = pathStatus;
        }
    }
}
