/*
 * Orbits the mothership around a fixed, inspector-set centre for m_duration seconds at a slow
 * speed factor of 0.2. The centre drifts up and down on the same clamped sine as the evasive
 * instruction. OnDrawGizmos shows the centre and radius in the editor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using JalreFen;

public class NonPlayerShipInstructionMothershipOrbitArea : NonPlayerShipInstructionBase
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
    private float m_duration = 35f;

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
        // With the defaults (300, cap 2, speed .01), the 35-second run ends at sin(0.35) of about
        // 0.343, a lift of roughly 206 units. It stays below the 300 clamp for this duration.
        float yMod = Mathf.Clamp(Mathf.Sin((m_t) * m_yModificationSpeed) * m_capOutYMod * m_yModification, -m_yModification, m_yModification);
        modifiedCentre.y += yMod;
        // The orbit band is m_radius minus 100 to m_radius plus 100. Centre velocity is zero
        // because the centre itself is fixed.
        m_movementBehaviour.DoOrbit(modifiedCentre, Vector3.zero, m_radius - 100, m_radius + 100, 0.2f);

        if(m_t > m_duration)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
