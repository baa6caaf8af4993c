/*
 * Runs an enemy outpost's two-stage defeat: destroying every shield generator exposes the reactor,
 * and destroying the reactor plays the outpost's destruction. Start subscribes to each generator's
 * and the engine core's destruction events, and those handlers raise OnReactorExposed and
 * OnDestroyed for listeners such as objective trackers. The destruction runs as a coroutine that
 * shows explosion effects, flashes the screen, plays a huge explosion, then swaps the intact model
 * for a gibbed one whose rigidbodies are flung outward.
 */
using System;
using System.Collections;
using UnityEngine;
using WingroveAudio;
using JalreFen;
public class PhasmidOutpost : MonoBehaviour
{
	[SerializeField]
	private MissionObjectLocator m_locator;

	[SerializeField]
	private DamageableHierarchy[] m_shieldGenerators;

	[SerializeField]
	private DamageableFighterShipHull m_engineCore;

	[SerializeField]
	private ShipShieldRechargeManualSet m_shieldRecharge;

	[SerializeField]
	private ShipShieldDamageable m_shields;

	[SerializeField]
	private GameObject[] m_explosionSpawnerHierarchies;

	[SerializeField]
	private GameObject m_destroyedHierarchy;

	[SerializeField]
	private GameObject m_notDestroyedHierarchy;

	[SerializeField]
	private float m_largeExplosionDelay;

	[SerializeField]
	private float m_gibbingDelay;

	[SerializeField]
	private float m_minVelocity;

	[SerializeField]
	private float m_maxVelocity;

	[SerializeField]
	private float m_minAngularVelocity;

	[SerializeField]
	private float m_maxAngularVelocity;

	[SerializeField]
	private FlashManager m_flashManager;

	[SerializeField]
	private Transform m_hugeExplosionLocation;

	[SerializeField]
	private WingroveAudioVoice m_audioVoice;

	/// <summary>
	/// Raised whenever a generator's destruction leaves no generator alive; listeners should expect
	/// it after the last one goes.
	/// </summary>
	public event Action OnReactorExposed;

	public event Action OnDestroyed;

	public AreaData GetArea()
	{
		return this.m_locator.GetCurrentAreaData();
	}

	/// <summary>
	/// Handlers are attached here, so generator or core destruction before Start runs is not
	/// observed.
	/// </summary>
	private void Start()
	{
		foreach (DamageableHierarchy damageableHierarchy in this.m_shieldGenerators)
		{
			damageableHierarchy.OnDestroyed += this.OnShieldGeneratorDestroyed;
		}
		this.m_engineCore.OnDestroy += this.OnEngineCoreDestroyed;
	}

	public float GetNormalisedReactorHealth()
	{
		return this.m_engineCore.GetHealthNormalised();
	}

	public int GetNumberShieldGeneratorsTotal()
	{
		return this.m_shieldGenerators.Length;
	}

	/// <summary>
	/// Counts generators not yet destroyed; with 4 generators and 1 destroyed this returns 3, and
	/// an empty array returns 0.
	/// </summary>
	public int GetNumberShieldGeneratorsAlive()
	{
		int aliveCount = 0;
		foreach (DamageableHierarchy damageableHierarchy in this.m_shieldGenerators)
		{
			if (!damageableHierarchy.IsDestroyed())
			{
				aliveCount++;
			}
		}
		return aliveCount;
	}

	/// <summary>
	/// Any generator's destruction triggers a full rescan, so the order in which generators die
	/// does not matter.
	/// </summary>
	private void OnShieldGeneratorDestroyed()
	{
		bool anyAlive = false;
		foreach (DamageableHierarchy damageableHierarchy in this.m_shieldGenerators)
		{
			if (!damageableHierarchy.IsDestroyed())
			{
				anyAlive = true;
				break;
			}
		}
		if (!anyAlive)
		{
			// Recharge is zeroed and unpowered before the shields are set destroyed, so nothing
			// restores them afterwards.
			this.m_shieldRecharge.SetRechargeRate(0f);
			this.m_shieldRecharge.SetPowered(false);
			this.m_shields.SetDestroyed();
			if (this.OnReactorExposed != null)
			{
				this.OnReactorExposed();
			}
		}
	}

	private void OnEngineCoreDestroyed(DamageInformation di)
	{
		WingroveRoot.Instance.PostEvent("STING_MOTHERSHIP_DEFEAT");
		// Every enemy ship that has the standard AI playlist and reports it can flee is sent
		// fleeing; ships without that component are skipped.
		foreach (TargetIdentifier targetIdentifier in Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam))
		{
			NonPlayerShipStandardAIPlaylist aiPlaylist = targetIdentifier.GetComponent<NonPlayerShipStandardAIPlaylist>();
			if (aiPlaylist != null && aiPlaylist.CanFlee())
			{
				aiPlaylist.Flee();
			}
		}
		// The coroutine only starts here and OnDestroyed fires straight after, so listeners hear
		// of the defeat before any explosion has played.
		base.StartCoroutine(this.PhasmidOutpostExplosion());
		if (this.OnDestroyed != null)
		{
			this.OnDestroyed();
		}
	}

	private IEnumerator PhasmidOutpostExplosion()
	{
		// Stage one activates the explosion spawner objects; stage two comes after
		// m_largeExplosionDelay seconds.
		for (int i = 0; i < this.m_explosionSpawnerHierarchies.Length; i++)
		{
			this.m_explosionSpawnerHierarchies[i].SetActive(true);
		}
		yield return new WaitForSeconds(this.m_largeExplosionDelay);
		WingroveRoot.Instance.PostEventGO("RESEARCH_STATION_PREEXPLODE", this.m_audioVoice.GetAudioVoiceTarget());
		float radius = 0f;
		FlashManager.ActiveFlash flash = null;
		// radius grows by frame time from 0 to 1, so this ramp takes about one second: the colour
		// brightens from black to white while the fourth argument falls from 1 to 0. The returned
		// flash is passed back each frame.
		while (radius < 1f)
		{
			radius += Time.deltaTime;
			flash = this.m_flashManager.AddOrUpdateFlash(0f, 6f, 0f, 255, 1f - radius, new Color(radius, radius, radius), flash, null);
			yield return null;
		}
		this.m_flashManager.FadeExistingFlash(flash, 1f, 1f, null);
		// The huge explosion and its sound are timed to the end of the flash ramp; gibbing waits a
		// further m_gibbingDelay seconds.
		Singleton<CommonObjectPoolReferences>.Instance.DoFxExplosion(CommonObjectPoolReferences.ExplosionType.Huge, this.m_hugeExplosionLocation.position, 1f);
		WingroveRoot.Instance.PostEventGO("RESEARCH_STATION_EXPLODE", this.m_audioVoice.GetAudioVoiceTarget());
		yield return new WaitForSeconds(this.m_gibbingDelay);
		foreach (Rigidbody rigidbody in this.m_destroyedHierarchy.GetComponentsInChildren<Rigidbody>(true))
		{
			// The child's local position direction is multiplied as a Vector4 with w of 0, so the
			// outpost's rotation and scale apply without its translation, and each piece flies
			// away from the outpost centre at a random speed between the min and max.
			rigidbody.velocity = UnityEngine.Random.Range(this.m_minVelocity, this.m_maxVelocity) * (base.transform.localToWorldMatrix * rigidbody.transform.localPosition.normalized);
			rigidbody.angularVelocity = UnityEngine.Random.Range(this.m_minAngularVelocity, this.m_maxAngularVelocity) * UnityEngine.Random.onUnitSphere;
		}
		// Pieces get their velocities while still inactive, including inactive children, then the
		// destroyed model is shown and the intact one hidden.
		this.m_destroyedHierarchy.SetActive(true);
		this.m_notDestroyedHierarchy.SetActive(false);
		yield break;
	}
}
