/*
 * Runs a mothership boss: destroying its engine core ends the fight, and its shield generators
 * gate a single fighter bay surge. Start subscribes DestroyShip to the core's OnDestroyed and
 * caches every DamageableHierarchy below it, including inactive ones. While the ship is alive,
 * Update scales the exhaust effects by speed and fires the spawner every m_spawnerTime seconds.
 * Once no generator is left active, Update triggers the big launch and destroys the reactor
 * shield. DestroyShip force-destroys all cached parts and the hull, awards an achievement, removes
 * the exhausts, raises OnMothershipDestroyed and tells enemies that can flee to flee.
 */
using System;
using UnityEngine;

public class EnemyMothership : MonoBehaviour
{
	[SerializeField] private DamageableHierarchy m_engineCore;
	[SerializeField] private DamageableFighterShipHull m_fighterHull;

	[SerializeField] private DamageableHierarchy[] m_shieldGenerators;
	[SerializeField] private EffectEngineExhaustController[] m_engineExhausts;
	[SerializeField] private GenericShipMotionController m_movementController;
	[SerializeField] private FighterSpawner m_spawner;
	[SerializeField] private MothershipFighterBayController m_mothershipBay;
	[SerializeField] private ShipShieldDamageable m_reactorShield;

	[SerializeField] private float m_spawnerTime = 60f;

	private DamageableHierarchy m_moduleTagged;
	private DamageableHierarchy[] m_allDamageables;

	private bool m_destroyed = false;

	public event Action OnMothershipDestroyed;

	private float m_t = 0f;
	private bool m_hasDoneBigFighterBay = false;

	public float GetHealthNormalised()
	{
		// GetMaxHealth returns 1, so this equals the core's normalised health.
		return m_engineCore.GetHealthRemaining () / m_engineCore.GetMaxHealth ();
	}

	public int GetActiveShieldGeneratorCount()
	{
		int shields = 0;

		foreach (DamageableHierarchy shield in m_shieldGenerators)
		{
			if (!shield.IsDestroyed ())
			{
				shields++;
			}
		}

		return shields;
	}

	public int GetTotalShieldGeneratorCount()
	{
		return m_shieldGenerators.Length;
	}

	void Start ()
	{
		m_engineCore.OnDestroyed += DestroyShip;

		m_allDamageables = transform.GetComponentsInChildren<DamageableHierarchy> (true);

		foreach (EffectEngineExhaustController exhaust in m_engineExhausts)
		{
			exhaust.SetUp (null);
		}
	}

	[ContextMenu("Instant Destroy")]
	private void DestroyShip ()
	{
		JalreFen.Singleton<AchievementSystem>.Instance.AwardAchievement(JalreFen.Singleton<AchievementSystem>.Instance.GetAchievement("ACloseEncounter"));

		foreach (DamageableHierarchy damageable in m_allDamageables)
		{
			damageable.ForceDestroyed ();
		}

		m_fighterHull.ForceDestroy ();

		WingroveAudio.WingroveRoot.Instance.PostEvent ("STING_MOTHERSHIP_DEFEAT");

		m_destroyed = true;

		foreach (EffectEngineExhaustController exhaust in m_engineExhausts)
		{
			Destroy (exhaust.gameObject);
		}

		if (OnMothershipDestroyed != null)
		{
			OnMothershipDestroyed ();
		}

		// Enemies without the AI playlist component, or that cannot flee, are left alone.
		foreach (TargetIdentifier enemy in JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam))
		{
			NonPlayerShipStandardAIPlaylist nonPlayerShipStandardAIPlaylist = enemy.GetComponent<NonPlayerShipStandardAIPlaylist> ();
			if (nonPlayerShipStandardAIPlaylist != null)
			{
				if (nonPlayerShipStandardAIPlaylist.CanFlee ())
				{
					nonPlayerShipStandardAIPlaylist.Flee ();
				}
			}
		}
	}

	void Update ()
	{
		if (!m_destroyed)
		{
			// Speed fraction: for example, velocity 30 with a max speed of 60 gives an exhaust
			// amount of 0.5.
			float mag = m_movementController.GetVelocity ().magnitude / m_movementController.GetMaxSpeed ();

			foreach (EffectEngineExhaustController exhaust in m_engineExhausts)
			{
				exhaust.SetAmount (mag);
			}

			m_t += Time.deltaTime;

			if (m_t > m_spawnerTime)
			{
				// The timer resets to zero, so any time past the threshold is dropped.
				m_t = 0f;
				m_spawner.PerformAction ();
			}
		}

		// m_hasDoneBigFighterBay makes this run once; the bay is optional and launches only if it
		// is active in the hierarchy.
		if (!m_hasDoneBigFighterBay && !m_destroyed && GetActiveShieldGeneratorCount() == 0)
		{
			if (m_mothershipBay != null && m_mothershipBay.gameObject.activeInHierarchy)
			{
				m_mothershipBay.DoBigLaunch ();
			}

			m_reactorShield.SetDestroyed ();

			m_hasDoneBigFighterBay = true;
		}
	}
}
