/*
 * Moves reactor power into or out of one ship system when its up or down button is clicked, and
 * plays a success or failure sound for each click. The system is picked by its index in the
 * reactor's system list. Every frame the script looks up the same system. When lock display is on,
 * it mirrors the system's locked state on an icon and disables both buttons while the system is
 * locked. Cached flags mean the icon and buttons are only touched when a value changes.
 */
using UnityEngine;

public class EngineerStationPanelReactorDrivenSystemAllocator : MonoBehaviour
{
    [SerializeField]
    private UISelectable m_upButton;
    [SerializeField]
    private UISelectable m_downButton;
    [SerializeField]
    private int m_systemIndex;
    [SerializeField]
    private GameObject m_lockedIcon;
    [SerializeField]
    private bool m_showLocked = false;

    /// <summary>
    /// These start true, and Update calls SetInteractionEnabled only when the wanted state differs
    /// from them, so an unlocked system never triggers a call on the first frame.
    /// </summary>
    private bool m_upIsSelectable = true;
    private bool m_downIsSelectable = true;
    private bool m_isLocked = false;

    // Use this for initialization
    void Start()
    {
        m_upButton.OnClick += AddPower;
        m_downButton.OnClick += RemovePower;
    }

    private void AddPower()
    {
        ShipReactor reactor = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor();
        // The system is looked up again on every click rather than cached, so the index always
        // refers to the reactor's current list.
        var system = reactor.GetAllSystems()[m_systemIndex];
        // A click on a locked system does nothing at all, and no sound is posted.
        if (!system.IsLocked())
        {
            // The sound depends on whether the reactor accepted the change: a true result plays
            // the add sound and false plays the unable sound.
            if (reactor.IncreasePowerToSystem(system, true))
            {
                WingroveAudio.WingroveRoot.Instance.PostEvent("REACTOR_SYSTEM_ADD_POWER");
            }
            else
            {
                WingroveAudio.WingroveRoot.Instance.PostEvent("REACTOR_SYSTEM_UNABLE");
            }
        }
    }

    private void RemovePower()
    {
        ShipReactor reactor = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor();
        var system = reactor.GetAllSystems()[m_systemIndex];
        if (!system.IsLocked())
        {
            if (reactor.DecreasePowerToSystem(system))
            {
                WingroveAudio.WingroveRoot.Instance.PostEvent("REACTOR_SYSTEM_REMOVE_POWER");
            }
            else
            {
                WingroveAudio.WingroveRoot.Instance.PostEvent("REACTOR_SYSTEM_UNABLE");
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        bool upSelectable = true;
        bool downSelectable = true;
        var system = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor().GetAllSystems()[m_systemIndex];
        // When m_showLocked is false, the lock state is ignored here and both buttons stay
        // selectable, but AddPower and RemovePower still refuse to act on a locked system.
        if (m_showLocked)
        {
            bool lockStatus = system.IsLocked();
            if (m_isLocked != lockStatus)
            {
                m_isLocked = lockStatus;
                // The icon is only toggled when the lock state changes, and m_isLocked starts
                // false to match an icon assumed hidden.
                m_lockedIcon.SetActive(lockStatus);
            }
            if (lockStatus)
            {
                upSelectable = false;
                downSelectable = false;
            }
        }
        if (upSelectable != m_upIsSelectable)
        {
            m_upIsSelectable = upSelectable;
            m_upButton.SetInteractionEnabled(m_upIsSelectable);
        }
        if (downSelectable != m_downIsSelectable)
        {
            m_downIsSelectable = downSelectable;
            m_downButton.SetInteractionEnabled(m_downIsSelectable);
        }
    }
}
