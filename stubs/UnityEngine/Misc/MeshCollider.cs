// Stand-in for the Unity engine's MeshCollider: keeps its settings, but has no shape here, so physics
// queries never hit it.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
    }
}
