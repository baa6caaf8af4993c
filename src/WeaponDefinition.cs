/*
 * Holds one weapon's tuning as an asset created from the editor's asset menu: projectile or beam
 * firing, timing of shots and bursts, damage and its per-target multipliers, power use, aiming
 * values and the audio event names played around firing. Most members are plain getters read by
 * the firing code and the turret. The derived values are a cached projectile instance id, a
 * movement speed forced to zero for beams, a localised name filled with a mark number, and a
 * damage-per-second estimate built from the burst timing.
 */
using JalreFen;
using UnityEngine;
using WingroveAudio;

[CreateAssetMenu(menuName = "Space Crew/Weapon Definition")]
public class WeaponDefinition : ScriptableObject
{
	public enum WeaponFireMethod
	{
		Projectile,
		Beam
	}

	[SerializeField]
	private GameObject m_projectilePrefab;

	[SerializeField]
	private float m_projectileMovementSpeed;

	[SerializeField]
	private bool m_aimAheadFrame;

	[SerializeField]
	private int m_numProjectilesToFire = 1;

	[SerializeField]
	private WeaponFireMethod m_weaponFireMethod;

	[SerializeField]
	private bool m_alternateTransforms;

	[SerializeField]
	private float m_fireDelay;

	[SerializeField]
	private int m_burstCount;

	[SerializeField]
	private float m_burstDelay;

	[SerializeField]
	private float m_damage;

	[SerializeField]
	private float m_damageMultiplierShield = 1f;

	[SerializeField]
	private float m_damageMultiplierHull = 1f;

	[SerializeField]
	private float m_damageMultiplierArmour = 1f;

	[SerializeField]
	private bool m_requiresPower = true;

	[SerializeField]
	private float m_maxBeamDuration;

	[SerializeField]
	[AudioEventName]
	private string m_fireAudioEvent;

	[SerializeField]
	[AudioEventName]
	private string m_beamStopAudioEvent;

	[SerializeField]
	private DamageInformation.EffectHintType m_effectHintType;

	[SerializeField]
	private float m_aimSkillMultiplier = 1f;

	[SerializeField]
	[NamedText]
	private string m_weaponName;

	[SerializeField]
	private bool m_useSpinUpDownEvents;

	[SerializeField]
	[AudioEventName]
	private string m_spinUpEvent;

	[SerializeField]
	[AudioEventName]
	private string m_spinDownEvent;

	[SerializeField]
	private float m_minInitialDelay;

	[SerializeField]
	private bool m_useChargeEvents;

	[SerializeField]
	[AudioEventName]
	private string m_chargeStartEvent;

	[SerializeField]
	[AudioEventName]
	private string m_chargeEndEvent;

	/// <summary>
	/// Scale that GetDPS applies only when its adjust argument is true.
	/// </summary>
	[SerializeField]
	private float m_dpsDisplayAdjust = 1f;

	private int m_projectileObjectId;

	/// <summary>
	/// Looks up the named text and fills its single argument with markIndex as a processed integer.
	/// </summary>
	public ProcessedLanguageData.ProcessedString GetName(int markIndex)
	{
		return Singleton<LanguageCatalogue>.Instance.GetNamedText(this.m_weaponName).GetProcessed(new ProcessedLanguageData.ProcessedString[]
		{
			new ProcessedLanguageDataHelpers.ProcessedLanguageInt(markIndex).GetProcessed()
		});
	}

	public bool RequiresPower()
	{
		return this.m_requiresPower;
	}

	public float GetMinInitialDelay()
	{
		return this.m_minInitialDelay;
	}

	public bool UseSpinUpEvents()
	{
		return this.m_useSpinUpDownEvents;
	}

	public bool UseChargeUpEvents()
	{
		return this.m_useChargeEvents;
	}

	public string GetSpinUpEvent()
	{
		return this.m_spinUpEvent;
	}

	public string GetSpinDownEvent()
	{
		return this.m_spinDownEvent;
	}

	public string GetChargeUpEvent()
	{
		return this.m_chargeStartEvent;
	}

	public string GetChargeEndEvent()
	{
		return this.m_chargeEndEvent;
	}

	public float GetMaxBeamDuration()
	{
		return this.m_maxBeamDuration;
	}

	public WeaponFireMethod GetFireMethod()
	{
		return this.m_weaponFireMethod;
	}

	public bool UseAlternatingTransforms()
	{
		return this.m_alternateTransforms;
	}

	public int GetNumProjectilesToFire()
	{
		return this.m_numProjectilesToFire;
	}

	public float GetDamage()
	{
		return this.m_damage;
	}

	public float GetDamageMultiplierShield()
	{
		return this.m_damageMultiplierShield;
	}

	public float GetDamageMultiplierHull()
	{
		return this.m_damageMultiplierHull;
	}

	public float GetDamageMultiplierArmour()
	{
		return this.m_damageMultiplierArmour;
	}

	public DamageInformation.EffectHintType GetEffectHintType()
	{
		return this.m_effectHintType;
	}

	public GameObject GetProjectile()
	{
		return this.m_projectilePrefab;
	}

	public int GetProjectileObjectId()
	{
		// Zero counts as not yet cached, so the prefab's instance id is read on the first call and
		// reused afterwards. The prefab must be assigned by then.
		if (this.m_projectileObjectId == 0)
		{
			this.m_projectileObjectId = this.m_projectilePrefab.GetInstanceID();
		}
		return this.m_projectileObjectId;
	}

	public float GetMovementSpeed()
	{
		// Beams report a speed of 0, and ShipTurretWeapon.GetWeaponVelocity passes that on
		// unchanged.
		if (this.m_weaponFireMethod == WeaponFireMethod.Beam)
		{
			return 0f;
		}
		return this.m_projectileMovementSpeed;
	}

	public float GetAimMultiplier()
	{
		return this.m_aimSkillMultiplier;
	}

	public bool GetAimAheadFrame()
	{
		return this.m_aimAheadFrame;
	}

	public float GetFireDelay()
	{
		return this.m_fireDelay;
	}

	public int GetBurstCount()
	{
		return this.m_burstCount;
	}

	public float GetBurstDelay()
	{
		return this.m_burstDelay;
	}

	public string GetFireAudioEventName()
	{
		return this.m_fireAudioEvent;
	}

	public string GetBeamCloseAudioEventName()
	{
		return this.m_beamStopAudioEvent;
	}

	/// <summary>
	/// Averages damage over one full cycle, meaning a burst plus the pause after it, then
	/// optionally applies the display scale.
	/// </summary>
	public float GetDPS(bool adjust)
	{
		float dps = 0f;
		WeaponFireMethod fireMethod = this.m_weaponFireMethod;
		if (fireMethod != WeaponFireMethod.Projectile)
		{
			if (fireMethod == WeaponFireMethod.Beam)
			{
				// Each beam shot adds its fire delay plus its full duration, and damage counts per
				// second of beam. With burst 2, fire delay 0.5, duration 1.5 and burst delay 1,
				// the cycle is 2 × 2 + 1 = 5, and one projectile at damage 4 gives 1 × 2 × 4 × 1.5
				// / 5 = 2.4.
				float beamCycleTime = (float)this.m_burstCount * (this.m_fireDelay + this.m_maxBeamDuration) + this.m_burstDelay;
				dps = (float)this.m_numProjectilesToFire * (float)this.m_burstCount * this.m_damage * this.m_maxBeamDuration / beamCycleTime;
			}
		}
		else
		{
			// With burst 3, fire delay 0.2 and burst delay 1.4, the cycle is 0.6 + 1.4 = 2. Two
			// projectiles at damage 10 then give 2 × 3 × 10 / 2 = 30.
			float cycleTime = (float)this.m_burstCount * this.m_fireDelay + this.m_burstDelay;
			dps = (float)this.m_numProjectilesToFire * (float)this.m_burstCount * this.m_damage / cycleTime;
		}
		if (adjust)
		{
			return dps * this.m_dpsDisplayAdjust;
		}
		return dps;
	}
}
