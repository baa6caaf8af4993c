/*
 * Holds five serialized crew role data references (captain, security, comms, engineer and
 * weapons), and no code in this class uses them.
 */
using UnityEngine;

public class CrewHealthDebug : MonoBehaviour
{
    [SerializeField]
    private CrewRoleTypeData m_captainRole;
    [SerializeField]
    private CrewRoleTypeData m_securityRole;
    [SerializeField]
    private CrewRoleTypeData m_commsRole;
    [SerializeField]
    private CrewRoleTypeData m_engineerRole;
    [SerializeField]
    private CrewRoleTypeData m_weaponsRole;
}
