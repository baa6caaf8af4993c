/*
 * Wires four buttons to the current ship's CCTV system: entering and leaving manual CCTV view, and
 * stepping to the next or previous camera.
 */
using JalreFen;
using UnityEngine;

public class ShipCCTVPanel : MonoBehaviour
{
    [SerializeField]
    UISelectable m_enterCCTV;
    [SerializeField]
    UISelectable m_exitCCTV;
    [SerializeField]
    UISelectable m_nextCamButton;
    [SerializeField]
    UISelectable m_prevCamButton;

    private void Start()
    {
        // The CCTV system is looked up through ContextControl on every click rather than cached,
        // so it follows whichever ship spawner is current.
        m_enterCCTV.OnClick += () => { ContextControl.Instance.GetShipSpawner().GetShipSystems().GetCCTV().SetManuallyEnabled(true, 0); };
        m_exitCCTV
            .OnClick += () => { ContextControl.Instance.GetShipSpawner().GetShipSystems().GetCCTV().SetManuallyEnabled(false, 0); };
        m_nextCamButton.OnClick += () => { ContextControl.Instance.GetShipSpawner().GetShipSystems().GetCCTV().NextCamera(); };
        m_prevCamButton.OnClick += () => { ContextControl.Instance.GetShipSpawner().GetShipSystems().GetCCTV().PrevCamera(); };
    }
}
