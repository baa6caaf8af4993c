/*
 * Carries the parameters of one hit from whatever makes it to the colliders that receive it. The
 * constructor fixes type, source, team, effect hint, splash range, damage range and the optional
 * character, and starts with all three multipliers at 1, loose distance off and hit audio on;
 * setters can change damage, multipliers, hint and the audio flag afterwards. DamageUtils reads
 * the team to pick a layer mask and reads the splash range with min and max damage for falloff,
 * while receivers read the type, hint and multipliers.
 */
using UnityEngine;

public class DamageInformation
{
	/// <summary>
	/// In the receivers shown, only InitialDoSplash makes a hull section lose health, play effects
	/// and audio and spread splash; DirectOnly still raises their DoDamage events.
	/// </summary>
	public enum DamageType
	{
		InitialDoSplash,
		DirectOnly
	}

	/// <summary>
	/// DamageUtils maps each team to its own layer mask; All and any other value use the all-layers
	/// mask.
	/// </summary>
	public enum DamageTeam
	{
		All,
		PlayerSource,
		EnemySource
	}

	public enum DamageSource
	{
		ShipWeaponStandard,
		InternalWeapon,
		ShipImpact,
		Fire
	}

	public enum EffectHintType
	{
		NoEffect,
		ProjectileType,
		PulseType,
		PunchEffect
	}

	private float m_maxSplashSize;

	private float m_maxDamage;

	private float m_minDamage;

	private DamageType m_damageType;

	private DamageSource m_damageSource;

	private DamageTeam m_damageTeam;

	private EffectHintType m_effectHintType;

	/// <summary>
	/// Once set it can't be cleared; it lets the layer-masked sphere damage reach receivers beyond
	/// the splash range.
	/// </summary>
	private bool m_looseDistance;

	private float m_shieldMultiplier;

	private float m_hullMultiplier;
	
	private float m_armourMultiplier;

	private CharacterAvatar m_fromCharacter;

	private bool m_suppressHitAudio;

	public DamageInformation(DamageType dt, DamageSource ds, float splashSize, float maxDamage, float minDamage, DamageTeam team, EffectHintType effectHintType, CharacterAvatar fromCharacterOptional = null)
	{
		this.m_effectHintType = effectHintType;
		this.m_damageTeam = team;
		this.m_damageType = dt;
		this.m_damageSource = ds;
		this.m_maxDamage = maxDamage;
		this.m_minDamage = minDamage;
		this.m_maxSplashSize = splashSize;
		this.m_fromCharacter = fromCharacterOptional;
		this.m_looseDistance = false;
		this.m_shieldMultiplier = 1f;
		this.m_hullMultiplier = 1f;
		this.m_armourMultiplier = 1f;
		this.m_suppressHitAudio = false;
	}

	public void SetDamageAmount(float maxDamage, float minDamage)
	{
		this.m_maxDamage = maxDamage;
		this.m_minDamage = minDamage;
	}

	public void SetMultipliers(float shield, float hull, float armour)
	{
		this.m_shieldMultiplier = shield;
		this.m_hullMultiplier = hull;
		this.m_armourMultiplier = armour;
	}

	public float GetShieldMultiplier()
	{
		return this.m_shieldMultiplier;
	}

	public float GetHullMultiplier()
	{
		return this.m_hullMultiplier;
	}
	
	public float GetArmourMultiplier()
	{
		return this.m_armourMultiplier;
	}

	public bool UseLooseDistance()
	{
		return this.m_looseDistance;
	}

	public void SetLooseDistance()
	{
		m_looseDistance = true;
	}

	public EffectHintType GetEffectHintType()
	{
		return m_effectHintType;
	}

	public void SetEffectHintType(EffectHintType eht)
	{
		m_effectHintType = eht;
	}

	public bool SuppressHitAudio()
	{
		return m_suppressHitAudio;
	}

	public void SetSuppressHitAudio(bool suppress)
	{
		m_suppressHitAudio = suppress;
	}

	public DamageTeam GetDamageTeam()
	{
		return this.m_damageTeam;
	}

	public float GetMaxDamage()
	{
		return this.m_maxDamage;
	}

	public float GetMinDamage()
	{
		return this.m_minDamage;
	}

	public float GetSplashRange()
	{
		return this.m_maxSplashSize;
	}

	public DamageType GetDamageType()
	{
		return this.m_damageType;
	}

	public DamageSource GetDamageSource()
	{
		return this.m_damageSource;
	}

	public CharacterAvatar GetFromCharacter()
	{
		return m_fromCharacter;
	}
}
