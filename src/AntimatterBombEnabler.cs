/*
 * Marks the linked bomb ready to arm while this component is enabled, and not ready while it is
 * disabled.
 */
using UnityEngine;

public class AntimatterBombEnabler : MonoBehaviour
{
    [SerializeField]
    private AntimatterBomb m_bomb;

    private void OnEnable()
    {
        m_bomb.SetReadyForArming(true);
    }

    private void OnDisable()
    {
        m_bomb.SetReadyForArming(false);
    }
}
