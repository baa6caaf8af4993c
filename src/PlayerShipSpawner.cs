using UnityEngine;

/// <summary>
/// This script is responsible for holding the player ship systems and the cargo bay blocker
/// </summary>
public class PlayerShipSpawner : MonoBehaviour
{
    [SerializeField]
    private ShipSystems m_shipSystemTMP;
    [SerializeField]
    private SetActiveWrapper m_cargoBayBlocker;

    private void Start()
    {
        // The blocker starts inactive until SetCargoBayBlocker turns it on.
        m_cargoBayBlocker.Init(false);
    }

    /// <summary>
    /// Does nothing; the ship systems come from the serialized reference.
    /// </summary>
    public void Spawn()
    {

    }

    public ShipSystems GetShipSystems()
    {
        return m_shipSystemTMP;
    }

    public void SetCargoBayBlocker(bool block)
    {
        m_cargoBayBlocker.SetActiveFast( block );
    }
}
