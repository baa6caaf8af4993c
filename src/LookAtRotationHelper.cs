/*
 * Turns m_transform to face the target's position whenever m_SetRotation is set, also in edit
 * mode; the flag clears after one turn unless m_Lock holds it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAtRotationHelper : MonoBehaviour
{
    [SerializeField]
    private Transform m_transform;
    [SerializeField]
    private Transform m_targetTransform;
    public bool m_SetRotation = false;
    public bool m_Lock = false;

    private void Update()
    {
        if (m_SetRotation)
        {
            m_transform.LookAt(m_targetTransform.position);
            if (!m_Lock)
                m_SetRotation = false;
        }
    }
}
