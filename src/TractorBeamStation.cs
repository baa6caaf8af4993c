/*
 * Station that owns a tractor beam and stores an alignment target supplied by other code. Each
 * frame while the beam is active, it keeps the seated occupant in the sitting animation, or
 * cancels the beam if nobody is seated.
 */
using UnityEngine;

public class TractorBeamStation : Station
{
    [SerializeField]
    private TractorBeam m_tractorBeam;
    private ITractorBeamAlignmentTarget m_currentAlignTarget;

    public ITractorBeamAlignmentTarget GetCurrentAlignTarget()
    {
        return m_currentAlignTarget;
    }

    public void SetCurrentAlignTarget(ITractorBeamAlignmentTarget currentAlignTarget)
    {
        m_currentAlignTarget = currentAlignTarget;
    }

    public TractorBeam GetTractorBeam()
    {
        return m_tractorBeam;
    }

    public void Update()
    {
        if (m_tractorBeam.IsTractorBeamActive())
        {
            // GetOccupiedBy is null while a character is entering or leaving, so the beam is also
            // cancelled during those phases.
            if (GetOccupiedBy() != null)
            {
                GetOccupiedBy().GetAnimation().SetAtStationSittingActive();
            }
            else
            {
                m_tractorBeam.Cancel();
            }
        }
    }
}
