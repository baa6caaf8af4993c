/*
 * Orbits the mothership around a fixed, inspector-set centre for m_duration seconds. The orbit's
 * centre is raised and lowered on a clamped sine wave. OnDrawGizmos draws the orbit centre and
 * radius in the editor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using JalreFen;

public class NonPlayerShipInstructionMothershipDoEvasiveMovements : NonPlayerShipInstructionBase
{
    [SerializeField]
    private NonPlayerShipMovementBehaviour m_movementBehaviour;

    [SerializeField]
    private Vector3 m_centre;
    [SerializeField]
    private float m_radius;
    [SerializeField]
    private float m_yModification = 300;
    [SerializeField]
    private float m_capOutYMod = 2f;
    [SerializeField]
    private float m_yModificationSpeed = .01f;
    [SerializeField]
    private float m_duration = 15f;

    private float m_t;

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(m_centre, m_radius);
    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        m_t = 0f;
    }

    public override void DoCancel()
    {
        
    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        m_t += Time.deltaTime;
        var modifiedCentre = m_centre;
        // The sine is scaled by m_capOutYMod times m_yModification and then clamped to plus or
        // minus m_yModification. With the defaults (300 and 2) the peak would be 600 but is
        // flattened at 300 whenever the sine's size is 0.5 or more. At speed .01, one full cycle
        // takes about 628 seconds. The default 15-second run reaches sin(0.15) of about 0.149, a
        // lift of roughly 90 units.
        float yMod = Mathf.Clamp(Mathf.Sin((m_t) * m_yModificationSpeed) * m_capOutYMod * m_yModification, -m_yModification, m_yModification);
        modifiedCentre.y += yMod;
        // Orbits within 100 units either side of m_radius, passing zero centre velocity and a
        // speed factor of 1.
        m_movementBehaviour.DoOrbit(modifiedCentre, Vector3.zero, m_radius - 100, m_radius + 100, 1f);

        if(m_t > m_duration)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
