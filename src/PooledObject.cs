using UnityEngine;

/// <summary>
/// Remembers which prefab pool it came from so destruction can unregister it.
/// </summary>
public class PooledObject : MonoBehaviour
{
    public int m_objectVersion;
    public int m_basePrefabInstanceId;

    /// <summary>
    /// Removes this object from its pool when destroyed, so the pool never hands out a destroyed
    /// object.
    /// </summary>
    private void OnDestroy()
    {
        if (JalreFen.Singleton<PoolManager>.Instance != null) //could be null if we're exiting the game
        {
            // Keyed by the base prefab instance id stored when the object was pooled.
            JalreFen.Singleton<PoolManager>.Instance.RevoveFromPool(m_basePrefabInstanceId, this);                
        }
    }
    
}
