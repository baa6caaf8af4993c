/*
 * Heals whichever character occupies the medical bay from a finite pool read from the ship
 * upgrade, and reduces their charring over time. The pool drains by exactly the amount healed.
 * Update does the per-frame healing. It ejects the occupant when they reach full health or the
 * pool is empty, then orders them back to the station that FinishContractInternal recorded on
 * arrival. LeaveMedBay does the same ejection on request, without speech. Station enter and exit
 * events drive the door animation and the start and stop audio. An emptied bay stays closed and
 * offers no interaction.
 */
using UnityEngine;

public class MedicalBayStation : Station
{
	[SerializeField]
	private ShipUpgradeSystemReference m_systemReference;
	[SerializeField]
	private float m_antiCharTime = 3f;

	[SerializeField]
	private BalanceReactionInfluencer m_balance;

	/// <summary>
	/// Replaced in Start by the upgrade's med bay capacity; it is the denominator for every
	/// remaining fraction below.
	/// </summary>
	private float m_capacity = 500f;

	private float m_healRate = 5f;

	/// <summary>
	/// Charring removed per second; Start sets it to 1 / m_antiCharTime, so the default 3 s clears
	/// a fully charred character (1.0) in 3 seconds.
	/// </summary>
	private float m_antiCharRate;

	private float m_remainingCapacity;

	[SerializeField]
	private tk2dRadialSprite m_capacitySprite;

	[SerializeField]
	private MeshRenderer m_colourIcon;

	[SerializeField]
	[ColorUsage(false, true)]
	private Color m_emptyColour;

	[SerializeField]
	private Animator m_doorAnimator;

	[SerializeField]
	private WingroveAudio.WingroveAudioVoice m_voice;

	private bool m_flashIsStarted;

	private CharacterAvatar m_lastCharacter;

	private Station m_returnToStation;

	private Material m_colourIconMaterial;

	private void Start()
	{
		m_remainingCapacity = (m_capacity = m_systemReference.GetUpgrade().GetMedBayCapacity());
		m_healRate = m_systemReference.GetUpgrade().GetMedBaySpeed();
		m_antiCharRate = 1f / m_antiCharTime;
		m_balance.SetDifficultyValue(-1f);
		m_capacitySprite.SetValue(0f);
		// Copying the material before assigning it means the empty colour set in Update changes
		// only this icon, not every renderer sharing the original material.
		m_colourIconMaterial = Object.Instantiate(m_colourIcon.sharedMaterial);
		m_colourIcon.sharedMaterial = m_colourIconMaterial;
		m_doorAnimator.SetBool("IsOpen", value: true);
		OnStartEnterStation += delegate
		{
			m_doorAnimator.SetBool("IsOpen", value: true);
		};
		OnFinishEnterStation += delegate
		{
			WingroveAudio.WingroveRoot.Instance.PostEventGO("MEDBAY_START", m_voice.GetAudioVoiceTarget());
			m_doorAnimator.SetBool("IsOpen", value: false);
		};
		OnStartExitStation += delegate
		{
			WingroveAudio.WingroveRoot.Instance.PostEventGO("MEDBAY_STOP", m_voice.GetAudioVoiceTarget());
			m_doorAnimator.SetBool("IsOpen", value: true);
		};
		// After the occupant has left, the door stays open while capacity remains and closes once
		// the pool is spent.
		OnFinishExitStation += delegate
		{
			if (m_remainingCapacity > 0f)
			{
				m_doorAnimator.SetBool("IsOpen", value: true);
			}
			else
			{
				m_doorAnimator.SetBool("IsOpen", value: false);
			}
		};
	}

	public float GetCapacityNormalised()
	{
		// Fraction of the pool left, e.g. 125 remaining of 500 gives 0.25.
		return m_remainingCapacity / m_capacity;
	}

	public override InteractiveItem.InteractionOption GetInteraction(CharacterAvatar forCharacter)
	{
		// An empty bay offers no interaction, so no further character can be sent in.
		if (m_remainingCapacity > 0f)
		{
			return base.GetInteraction(forCharacter);
		}
		return null;
	}

	public void LeaveMedBay()
	{
		CharacterAvatar occupiedBy = GetOccupiedBy();
		if ((bool)occupiedBy)
		{
			occupiedBy.GetInMissionController().LeaveStation(this, false, false);
			occupiedBy.GetHealthState().GetDamageFlash().StopHealingFlash(immediate: false);
			m_flashIsStarted = false;
			// Sends the character back to the station they came from, but only if it still offers
			// them an interaction and holds no current contract.
			if ((bool)m_returnToStation)
			{
				InteractiveItem.InteractionOption interactionOption = m_returnToStation.GetInteraction(occupiedBy);
				if (interactionOption != null && m_returnToStation.GetNumCurrentContracts() == 0)
				{
					InteractiveItem.InteractionContract contract = m_returnToStation.CreateContract(occupiedBy, interactionOption);
					occupiedBy.GetInMissionController().GiveInteractionOrder(contract);
				}
			}
		}
	}

	public void Update()
	{
		CharacterAvatar occupiedBy = GetOccupiedBy();
		SetSkillHighlighted(occupiedBy != null);
		if ((bool)occupiedBy)
		{
			// The healing flash starts once per occupancy, and the character is remembered so the
			// flash can be stopped after they are gone.
			if (!m_flashIsStarted)
			{
				occupiedBy.GetHealthState().GetDamageFlash().StartHealingFlash();
				m_flashIsStarted = true;
				m_lastCharacter = occupiedBy;
			}
			// Heal is capped by what is left: rate 5 and a 0.02 s frame give 0.1, but with 0.04
			// left only 0.04 is healed and the pool reaches exactly 0.
			float healAmount = Mathf.Min(m_healRate * Time.deltaTime, m_remainingCapacity);
			m_remainingCapacity -= healAmount;
			// The sprite shows the used share: 0 when full, 1 when empty.
			m_capacitySprite.SetValue(1f - Mathf.Clamp01(m_remainingCapacity / m_capacity));
			if (m_remainingCapacity <= 0f)
			{
				m_colourIconMaterial.SetColor("_Color", m_emptyColour);
			}
			// Maps the remaining fraction onto -1..1: full gives 1, half gives 0, empty gives -1.
			m_balance.SetDifficultyValue(-1f + 2f * (m_remainingCapacity / m_capacity));
			CharacterHealthState healthState = occupiedBy.GetComponent<CharacterHealthState>();
			healthState.Heal(healAmount);
			CharacterGraphics characterGraphics = occupiedBy.GetCharacterGraphics();
			characterGraphics.SetCharredAmount(Mathf.Clamp01(characterGraphics.GetCharredAmount() - m_antiCharRate * Time.deltaTime));
			if (healthState.GetCurrentHealthTotal() / healthState.GetMaxHealth() >= 1f || m_remainingCapacity <= 0f)
			{
				// Read before LeaveStation is called; a character that was already leaving gets no
				// return order, only the plain finished speech.
				bool wasLeaving = occupiedBy.GetInMissionController().IsLeavingStation();
				occupiedBy.GetInMissionController().LeaveStation(this, false, false);
				healthState.GetDamageFlash().StopHealingFlash(immediate: false);
				m_flashIsStarted = false;
				bool returnOrdered = false;
				if ((bool)m_returnToStation && !wasLeaving)
				{
					InteractiveItem.InteractionOption interactionOption = m_returnToStation.GetInteraction(occupiedBy);
					if (interactionOption != null && m_returnToStation.GetNumCurrentContracts() == 0)
					{
						InteractiveItem.InteractionContract contract = m_returnToStation.CreateContract(occupiedBy, interactionOption);
						occupiedBy.GetInMissionController().GiveInteractionOrder(contract);
						JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.FinishedInMedbayWillReturn, occupiedBy);
						returnOrdered = true;
					}
				}
				if (!returnOrdered)
				{
					JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.FinishedInMedbay, occupiedBy);
				}
			}
		}
		else
		{
			// The occupant left by other means, so the flash is stopped on the remembered
			// character.
			if (m_flashIsStarted)
			{
				m_lastCharacter.GetHealthState().GetDamageFlash().StopHealingFlash(immediate: false);
				m_lastCharacter = null;
			}
			m_flashIsStarted = false;
		}
	}

	public override void FinishContractInternal(InteractiveItem.InteractionContract ic, InteractionPosition ip)
	{
		base.FinishContractInternal(ic, ip);
		// Remembers where the arriving character came from so the exit code can send them back
		// there.
		m_returnToStation = ic.m_previousStation;
	}
}
