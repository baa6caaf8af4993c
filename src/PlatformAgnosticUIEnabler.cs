/*
 * Only stores an inspector-set array of objects; no code here uses it.
 */
using UnityEngine;

public class PlatformAgnosticUIEnabler : MonoBehaviour
{
    [SerializeField]
    GameObject[] m_objectsToTurnOnOff;
}
