/*
 * Receives hits without taking damage: a direct hit only spawns a pooled impact effect, and splash
 * damage is ignored.
 */
using UnityEngine;

public class DamageReceiveNull : DamageableCollider
{
	[SerializeField]
	private bool m_doEffects;

	[SerializeField]
	private bool m_shieldFX;

	public override void DoDirectDamage(ref DamageableCollider.DamageHitInfo dhi, DamageInformation di)
	{
		// No effect plays for ship impacts, for a NoEffect hint or when m_doEffects is off;
		// m_shieldFX picks shield effects over hull ones, and PulseType gives the energy effect
		// while every other hint gives the projectile one.
		if (this.m_doEffects && di.GetDamageSource() != DamageInformation.DamageSource.ShipImpact && di.GetEffectHintType() != DamageInformation.EffectHintType.NoEffect)
		{
			if (this.m_shieldFX)
			{
				if (di.GetEffectHintType() == DamageInformation.EffectHintType.PulseType)
				{
					JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxEnergyVsShield(this.transform, dhi.m_sourcePosition, dhi.m_surfaceNormal);
				}
				else
				{
					JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxProjectileVsShield(this.transform, dhi.m_sourcePosition, dhi.m_surfaceNormal);
				}
			}
			else
			{
				if (di.GetEffectHintType() == DamageInformation.EffectHintType.PulseType)
				{
					JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxEnergyVsHull(this.transform, dhi.m_sourcePosition, dhi.m_surfaceNormal);
				}
				else
				{
					JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxProjectileVsHull(this.transform, dhi.m_sourcePosition, dhi.m_surfaceNormal);
				}
			}
		}
	}

	/// <summary>
	/// Full absorbance, so a pass-through ratio computed as 1 minus this, as the other receivers
	/// do, comes to 0.
	/// </summary>
	public override float GetDamageAbsorbance()
	{
		return 1f;
	}

	public override void DoPassThroughDamage(float damage, DamageInformation di)
	{
	}

	public override bool AcceptDamage()
	{
		return true;
	}
}
