/*
 * Forwards hits to listeners of its DoDamage event without holding health of its own, and on
 * splash-type direct hits spreads the unabsorbed share as splash through DamageUtils.
 */
using System;
using UnityEngine;

public class DamageableStandard : DamageableCollider
{
	[SerializeField]
	private float m_damageAbsorbFactor;

	/// <summary>
	/// The last argument is true for direct hits, which also carry the hit position and normal, and
	/// false for pass-through damage, which sends zero vectors.
	/// </summary>
	public event Action<DamageInformation, float, Vector3, Vector3, bool> DoDamage;

	public void SetDamageAbsorb(float absorb)
	{
		this.m_damageAbsorbFactor = absorb;
	}

	public override void DoDirectDamage(ref DamageableCollider.DamageHitInfo dhi, DamageInformation di)
	{
		if (this.DoDamage != null)
		{
			this.DoDamage(di, di.GetMaxDamage(), dhi.m_sourcePosition, dhi.m_surfaceNormal, true);
		}

		if (di.GetDamageType() == DamageInformation.DamageType.InitialDoSplash)
		{
			float passThroughRatio = Mathf.Clamp01(1f - this.GetDamageAbsorbance());

			if (passThroughRatio > 0f)
			{
				JalreFen.Singleton<DamageUtils>.Instance.DoSphereDamageSecondary(dhi.m_sourcePosition, di, passThroughRatio, this);
			}
		}
	}

	public override float GetDamageAbsorbance()
	{
		return this.m_damageAbsorbFactor;
	}

	public override bool AcceptDamage()
	{
		return true;
	}

	public override void DoPassThroughDamage(float damage, DamageInformation di)
	{
		if (this.DoDamage != null)
		{
			this.DoDamage(di, damage, Vector3.zero, Vector3.zero, false);
		}
	}
}
