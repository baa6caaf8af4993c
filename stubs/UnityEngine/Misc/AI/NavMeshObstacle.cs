// Stand-in for the Unity engine's NavMeshObstacle: a component with no effect, as there is no navigation mesh.
namespace UnityEngine.AI
{
    public class NavMeshObstacle : Behaviour
    {
    }
}
