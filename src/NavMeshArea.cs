/*
 * Marks a navigation area as outside the ship or not and as a battle station or not, and lists the
 * airlocks that link it to other areas.
 */
using UnityEngine;

public class NavMeshArea : MonoBehaviour
{
    [System.Serializable]
    public class Connection
    {
        [SerializeField]
        public NavMeshArea m_toNavMeshArea;
        [SerializeField]
        public ShipTraversableAirlock m_airlockToArea;
        [SerializeField]
        private bool m_directConnection;
    }
    [SerializeField]
    private Connection[] m_airlockConnections;

    [SerializeField]
    private bool m_isExternal;

    [SerializeField]
    private bool m_isBattlestation;

    public bool IsExternalToShip()
    {
        return m_isExternal;
    }

    public bool IsBattleStation()
    {
        return m_isBattlestation;
    }

    public ShipTraversableAirlock GetAirLockToArea(NavMeshArea nma)
    {
        // Linear search that returns the airlock of the first connection to nma, or null when no
        // connection targets it. The direct-connection flag is not read here.
        foreach(Connection connection in m_airlockConnections)
        {
            if (connection.m_toNavMeshArea == nma)
            {
                return connection.m_airlockToArea;
            }
        }

        return null;
    }
}
