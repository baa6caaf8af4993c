using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parents many objects under several child transforms rather than one, starting a new child
/// transform once the current ones each hold m_maxChildrenPerParent objects.
/// </summary>
public class ParentTransformSplitter : MonoBehaviour
{
    [SerializeField]
    private int m_maxChildrenPerParent = 64;

    private List<Transform> m_parents = new List<Transform>();

    public void SetChild(Transform child)
    {
        Transform parent = null;
        foreach (Transform candidate in m_parents)
        {
            if (candidate.childCount < m_maxChildrenPerParent)
            {
                parent = candidate;
                break;
            }
        }

        if (parent == null)
        {
            GameObject newParent = new GameObject(name + "_" + m_parents.Count);
            parent = newParent.transform;
            parent.SetParent(transform, false);
            m_parents.Add(parent);
        }

        child.SetParent(parent, true);
    }
}
