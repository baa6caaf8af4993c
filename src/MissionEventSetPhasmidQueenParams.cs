/*
 * An action that, when performed, finds the queen controller under the configured area's hierarchy
 * and applies the inspector settings to it.
 */
using UnityEngine;

public class MissionEventSetPhasmidQueenParams : MissionEventAction
{
    [SerializeField]
    private AreaData m_area;

    [SerializeField]
    private bool m_setActive;

    [SerializeField]
    private bool m_setOpen;

    [SerializeField]
    private bool m_doReleaseSpores;

    [SerializeField]
    private bool m_activateWormhole;

    public override void PerformAction()
    {
        // GetComponentInChildren returns the first matching controller, so only one queen per area
        // is affected.
        PhasmidQueenController queen = JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(m_area).GetComponentInChildren<PhasmidQueenController>();
        // Enabled and open are always written, so a false flag actively disables or closes the
        // queen. Spores and the wormhole are only triggered when their flags are set, and nothing
        // here reverses them.
        queen.SetQueenEnabled(m_setActive);
        queen.SetOpen(m_setOpen);

        if(m_doReleaseSpores){
            queen.ReleaseSpores();
        }

        if (m_activateWormhole){
            queen.ActivateWormhole();
        }
    }
}
