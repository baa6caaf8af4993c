/*
 * Ship-system component that keeps itself in OnBoardTargetManager's player system list while its
 * health reports it as targetable and m_shouldRegister is set. Tick runs from the update list
 * while the component is enabled. It calls the manager only when the wanted state differs from
 * m_isRegistered, since the manager does not filter duplicates. The component also exposes its
 * hacking and targeting settings, its room and its navigation area.
 */
using UnityEngine;

public class OnBoardSystemTarget : MonoBehaviour, UpdateList.ManualUpdateable
{
    [SerializeField] private bool m_canHack = true;

    [SerializeField] private IShipSystemHealth m_systemHealth;

    [SerializeField] private InteractiveItem m_systemInteractive;

    [SerializeField] private bool m_shouldRegister;

    [SerializeField] private Transform m_hackBeamTransform;

    [SerializeField] private bool m_canBeTargeted;

    [SerializeField] private ShipRoomArea m_relatedRoom;

    [SerializeField] private bool m_isConduit = false;

    private ProcessedLanguageData.ProcessedString m_systemName;

    private bool m_isRegistered;

    public NavMeshArea GetNavMeshArea()
    {
        return m_systemInteractive.GetContainerAreaOverride();
    }

    public ShipRoomArea GetRoom()
    {
        return m_relatedRoom;
    }

    public bool CanHack()
    {
        return m_canHack;
    }

    public IShipSystemHealth GetSystemHealth()
    {
        return m_systemHealth;
    }

    /// <summary>
    /// Unlike registration in Tick, this also requires m_canBeTargeted. A registered system can
    /// therefore still report itself as not targetable.
    /// </summary>
    public bool IsTargetable()
    {
        return m_systemHealth.IsTargetable() && m_canBeTargeted;
    }

    public bool IsConduit()
    {
        return m_isConduit;
    }

    /// <summary>
    /// Falls back to this object's transform and stores it, so later calls skip the check.
    /// </summary>
    public Transform GetHackBeamTransform()
    {
        if (m_hackBeamTransform == null)
        {
            m_hackBeamTransform = transform;
        }

        return m_hackBeamTransform;
    }

    private void OnEnable()
    {
        UpdateList.RegisterUpdate(this);
    }

    private void OnDisable()
    {
        // Only stops Tick from running; any entry already in the manager's list is left unchanged.
        UpdateList.DeregisterUpdate(this);
    }

    public void Tick()
    {
        bool shouldBeRegistered = m_systemHealth.IsTargetable() && m_shouldRegister;
        if (shouldBeRegistered != m_isRegistered)
        {
            if (shouldBeRegistered)
            {
                JalreFen.Singleton<OnBoardTargetManager>.Instance.RegisterSystemTarget(this);
            }
            else
            {
                JalreFen.Singleton<OnBoardTargetManager>.Instance.RemoveSystemTarget(this);
            }

            m_isRegistered = shouldBeRegistered;
        }
    }
}
