/*
 * Moves chosen children, or every child when m_all is set, up to this object's parent. Each moved
 * child's name gets this object's name and "**" as a prefix. Flatten then runs on any moved child
 * that has its own flattener. It runs at Start when m_autoFlatten is set.
 */
using UnityEngine;

public class HierarchyFlattener : MonoBehaviour {

    [SerializeField]
    private bool m_autoFlatten = true;
    [SerializeField]
    private Transform[] m_childrenToFlatten;
    [SerializeField]
    private bool m_all;
    private bool m_hasFlattened;

    private void Start()
    {
        if (m_autoFlatten)
        {
            Flatten();
        }
    }

    private void Flatten()
    {

        if (!m_hasFlattened)
        {
            if (m_all)
            {
                // The children are copied into an array before any reparenting, because each move
                // changes childCount and shifts the indices.
                int length = transform.childCount;
                m_childrenToFlatten = new Transform[length];
                for (int i = 0; i < length; i++)
                {
                    m_childrenToFlatten[i] = transform.GetChild(i);
                }
            }

            foreach (Transform child in m_childrenToFlatten)
            {
                // A child "Hull" under "Ship" becomes "Ship**Hull".
                child.name = gameObject.name + "**" + child.name;
                child.parent = transform.parent;
            }
            // The flag stops a second run, including a child's own Start after a parent has
            // already flattened it.
            m_hasFlattened = true;
            foreach (Transform child in m_childrenToFlatten)
            {
                if (child.GetComponent<HierarchyFlattener>() != null)
                {
                    // This call ignores the child's own m_autoFlatten setting.
                    child.GetComponent<HierarchyFlattener>().Flatten();
                }
            }
        }
    }

}
