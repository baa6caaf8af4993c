/*
 * Tracks no health of its own; it forwards every hit on an engine collider to DoDamage
 * subscribers. Direct hits pass the full maximum damage with the hit position and normal and a
 * true direct flag. Pass-through hits pass the given amount with zero vectors and a false flag.
 * For initial splash damage it also spawns a pooled hull effect and posts a hit sound.
 */
using UnityEngine;
using WingroveAudio;

public class DamageableEngine : DamageableCollider
{
    [SerializeField]
    [AudioEventName]
    private     string          m_hitAudioEvent;
    [SerializeField]
    private     WingroveAudioVoice              m_audioVoice;
    [SerializeField]
    private     GenericShipMotionController     m_shipMotion;

    public event System.Action<DamageInformation, float, Vector3, Vector3, bool> DoDamage; //Damage info, damage amount, point of impact, point normal, is direct

    private void Start()
    {
    }

    public override void DoDirectDamage(ref DamageHitInfo dhi, DamageInformation di)
    {
        if ( DoDamage != null )
        {
            // Direct hits report the full maximum damage. The effects and audio below play only
            // for InitialDoSplash damage.
            DoDamage(di, di.GetMaxDamage(), dhi.m_sourcePosition, dhi.m_surfaceNormal, true );
        }

        if ( di.GetDamageType() == DamageInformation.DamageType.InitialDoSplash )
        {
            if ( di.GetEffectHintType() != DamageInformation.EffectHintType.NoEffect )
            {
                if ( di.GetEffectHintType() == DamageInformation.EffectHintType.PulseType )
                {
                    // The effect is set 0.05 units off the surface along the normal and moved
                    // ahead by one frame of ship velocity, so it sits where the moving hull will
                    // be next frame.
                    CommonObjectPoolReferences.Instance.DoFxEnergyVsHull(transform, dhi.m_sourcePosition + dhi.m_surfaceNormal * 0.05f + m_shipMotion.GetVelocity() * Time.deltaTime, dhi.m_surfaceNormal);
                }
                else
                {
                    CommonObjectPoolReferences.Instance.DoFxProjectileVsHull(transform, dhi.m_sourcePosition + dhi.m_surfaceNormal * 0.05f + m_shipMotion.GetVelocity() * Time.deltaTime, dhi.m_surfaceNormal);
                }
            }
            // The hit sound plays for every initial splash hit, even when the hint asks for no
            // visual effect.
            WingroveRoot.Instance.PostEventGO(m_hitAudioEvent, m_audioVoice.GetAudioVoiceTarget());
        }
    }

    public override float GetDamageAbsorbance()
    {
        return 1.0f;
    }

    public override bool AcceptDamage()
    {
        return true;
    }

    public override void DoPassThroughDamage(float damage, DamageInformation di)
    {
        if (DoDamage != null)
        {
            // Pass-through damage carries no hit point, so zero vectors stand in for position and
            // normal.
            DoDamage(di, damage, Vector3.zero, Vector3.zero, false);
        }        
    }

    public override bool IsExternalCollider() { return true; }

}
