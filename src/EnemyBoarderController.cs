/*
 * Top-level controller for an enemy boarder character. It wires health events to incapacitation
 * and death handling. Each frame, when the instruction runner is idle and the boarder is healthy
 * inside the ship, it queues either a system-disabling or a mixed attack-search instruction.
 * Instructions call back into it to queue rifle or grenade attacks and to reach the hack beam.
 * Death awards XP, shows a pooled XP overlay, plays the defeat voice and updates speech and
 * achievement stats. Enabling and disabling the component raise and drop a music trigger.
 */
using System.Collections;
using UnityEngine;

public class EnemyBoarderController : MonoBehaviour
{
	[SerializeField]
	private InstructionRunner m_instructionRunner;

	[SerializeField]
	private CharacterAvatar m_avatar;

	[SerializeField]
	private OnBoardProjectileLauncher m_weapon;

	[SerializeField]
	private CharacterGrenadeAttack m_grenadeTMP;

	[SerializeField]
	private CharacterHealthState m_healthState;

	[SerializeField]
	private BalanceReactionInfluencer m_balanceInfluencer;

	[SerializeField]
	private float m_grenadeReloadTime;

	[SerializeField]
	private bool m_disableSystems;

	[SerializeField]
	private CharacterHackBeamAttack m_hackBeamAttack;

	[SerializeField]
	private EnemyBoarderVoiceAudio m_voiceAudio;

	[SerializeField]
	private int m_xpGainedOnDeath;

	[SerializeField]
	private GameObject m_xpGainOverlay;

	[SerializeField]
	private bool m_dangerousVariant;

	[SerializeField]
	private bool m_veryDangerousVariant;

	[SerializeField]
	private GameObject m_explodeEffectObject;

	[SerializeField]
	private MusicSelectionRuleTriggerName m_musicTrigger;

	[SerializeField]
	private bool m_hasGravityBoots;

	/// <summary>
	/// Instance IDs cached in Start and passed, with their prefabs, to the pool and to the death
	/// instruction.
	/// </summary>
	private int m_orXpGainOverlay;

	private int m_orExplodeEffectObject;

	private float m_grenadeTimer;

	/// <summary>
	/// Delay for the next mixed attack-search. Update passes it once and then zeroes it, so only
	/// the first search waits.
	/// </summary>
	private float m_startWait;

	public void SetStartWait(float wait)
	{
		m_startWait = wait;
	}

	public int GetXPGainedOnDeath()
	{
		return m_xpGainedOnDeath;
	}

	private void Start()
	{
		m_orXpGainOverlay = m_xpGainOverlay.GetInstanceID();
		m_orExplodeEffectObject = m_explodeEffectObject.GetInstanceID();
		// The timer starts at the reload time, so the first attack queued with a grenade set is a
		// throw.
		m_grenadeTimer = m_grenadeReloadTime;
		m_healthState.OnIncapacitated += DoIncapacitated;
		m_healthState.OnDead += DoDead;
		m_balanceInfluencer.SetDifficultyValue(1f);
		if (m_hasGravityBoots)
		{
			m_avatar.GetMovementController().SetSpeedMultiplier(1f, jetpacking: true);
		}
	}

	private void DoIncapacitated(DamageInformation di)
	{
		CharacterInstructionIncapacitated instruction = new CharacterInstructionIncapacitated(m_avatar);
		m_instructionRunner.QueueAction(instruction);
	}

	public CharacterHackBeamAttack GetHackBeam()
	{
		return m_hackBeamAttack;
	}

	public void QueueAttack(InstructionBase relatedTo)
	{
		if (m_grenadeTMP != null)
		{
			// The reload timer advances only on calls that do not throw, by that frame's delta
			// time. With no grenade attack set, every call queues a rifle attack.
			if (m_grenadeTimer >= m_grenadeReloadTime)
			{
				m_grenadeTimer = 0f;
				m_instructionRunner.QueueSubAction(new CharacterInstructionDoGrenadeThrow(m_avatar, m_grenadeTMP), relatedTo);
			}
			else
			{
				m_grenadeTimer += Time.deltaTime;
			}
		}
		else
		{
			m_instructionRunner.QueueSubAction(new CharacterInstructionDoRifleAttack(m_avatar), relatedTo);
		}
	}

	public void StartBoarding(Transform start, Transform end)
	{
		m_avatar.GetMovementController().LockMovement();
		ShipSystems shipSystems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
		// Both transforms are converted to nav-mesh space. The start local position comes from end
		// and the end local position comes from start.
		Vector3 p_startLocalPosition = shipSystems.WorldToNavMeshPoint(end.position);
		Vector3 p_endLocalPosition = shipSystems.WorldToNavMeshPoint(start.position);
		Quaternion p_endDirection = end.rotation;
		Quaternion p_startDirection = start.rotation;
		CharacterInstructioEnterFromDocked instruction = new CharacterInstructioEnterFromDocked(m_avatar, p_startLocalPosition, p_endLocalPosition, p_endDirection, p_startDirection);
		m_instructionRunner.QueueAction(instruction);
	}

	private void DoDead(DamageInformation di)
	{
		// In ExternalLoose mode the dead-and-destroy instruction waits for the explode effect,
		// with a time argument of 1. Otherwise it waits for no effect and gets 5.
		if (m_avatar.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.ExternalLoose)
		{
			CharacterInstructionDeadAndDestroy instruction = new CharacterInstructionDeadAndDestroy(m_avatar, waitForEffect: true, 1f, m_explodeEffectObject, m_orExplodeEffectObject);
			m_instructionRunner.QueueAction(instruction, true);
		}
		else
		{
			CharacterInstructionDeadAndDestroy instruction2 = new CharacterInstructionDeadAndDestroy(m_avatar, waitForEffect: false, 5f);
			m_instructionRunner.QueueAction(instruction2, true);
		}
		// A dead boarder reports 0 to the balance influencer; a living one reports 1, set in
		// Start.
		m_balanceInfluencer.SetDifficultyValue(0f);
		m_voiceAudio.DoDefeatAudio();
		JalreFen.Singleton<PoolManager>.Instance.GetFromPool(m_xpGainOverlay, m_orXpGainOverlay).GetComponent<InMissionXPGainedOverlay>().Setup(m_xpGainedOnDeath, m_avatar.GetPositionConverter().GetShipLocalPosition(), JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform);
		JalreFen.Singleton<ObjectiveManager>.Instance.ModifyCurrentXP(m_xpGainedOnDeath);
		// The speech trigger fires only when the damage information names the character that dealt
		// it.
		if (di != null && di.GetFromCharacter() != null)
		{
			JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.EnemyBoarderKilled, di.GetFromCharacter());
		}
		JalreFen.Singleton<AchievementSystem>.Instance.GetUserStat("BoardersKilled").ModifyValue(1);
	}

	private IEnumerator DestroyInTime(float time)
	{
		yield return new WaitForSeconds(time);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public OnBoardProjectileLauncher GetWeapon()
	{
		return m_weapon;
	}

	private void OnEnable()
	{
		JalreFen.Singleton<MusicSelectionRules>.Instance.Trigger(m_musicTrigger);
	}

	private void OnDisable()
	{
		JalreFen.Singleton<MusicSelectionRules>.Instance.Untrigger(m_musicTrigger);
	}

	private void Update()
	{
		m_avatar.GetHealthState().DoHealthUpdate();
		// Each frame in ExternalLoose mode cancels all instructions and incapacitates the boarder
		// at once.
		if (m_avatar.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.ExternalLoose)
		{
			m_avatar.GetInstructionRunner().CancelAll();
			m_healthState.InstantIncapacitate(external: true);
		}
		// The health and movement checks stop incapacitated, dead or non-internal boarders from
		// getting new behaviour.
		if (m_avatar.GetInstructionRunner().IsIdle())
		{
			if (m_avatar.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Normal && m_avatar.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.Internal)
			{
				if (m_disableSystems)
				{
					m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionEnemyBoarderDisableSystem(m_avatar));
				}
				else
				{
					m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionEnemyBoarderMixedAttackSearch(m_avatar, m_voiceAudio, m_dangerousVariant, m_veryDangerousVariant, m_startWait));
					m_startWait = 0f;
				}
			}
		}
	}
}
