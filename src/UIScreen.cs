using UnityEngine;

/// <summary>
/// Switches every Collider found on active objects at or below this object.
/// </summary>
public class UIScreen : MonoBehaviour
{
    public void EnableColliders(bool enable)
    {
        foreach (Collider c in gameObject.GetComponentsInChildren<Collider>())
        {
            c.enabled = enable;
        }
    }
}
