/*
 * Heals the character with a carried medical kit after a set time. DoBegin starts the healing
 * flash and resets the timer. Each Run plays the healing animation, and after m_timeToHeal seconds
 * it applies the med-kit heal and uses one kit charge.
 */
using UnityEngine;

public class CharacterInstructionHealSelf : CharacterInstructionBase
{
	private float m_timeToHeal;
	private float m_currentTime;
	private float m_healAmount;

	public CharacterInstructionHealSelf(CharacterAvatar avatar, float time) : base(avatar)
	{
		m_timeToHeal = time;
	}

	public override bool CanCancel ()
	{
		return true;
	}

	public override void DoCancel ()
	{
		GetAvatar().GetHealthState().GetDamageFlash().StopHealingFlash(false);
	}

	public override void DoBegin ()
	{
		m_currentTime = 0f;
		GetAvatar().GetHealthState().GetDamageFlash().StartHealingFlash();
	}

	public override void DoFinish ()
	{
		
	}

	public override InstructionBaseRunResult Run ()
	{
		var item = GetAvatar().GetInMissionController().GetCurrentCarriedItem();
		// Dropping or swapping the kit ends the instruction without healing, and the flash is
		// stopped with false.
		if(item == null || item.GetItemCategory() != CarryableItem.CarryableItemCategory.MedicalKit)
		{
			GetAvatar().GetHealthState().GetDamageFlash().StopHealingFlash(false);
			return InstructionBaseRunResult.IsFinished;
		}

		GetAvatar().GetAnimation().SetIsHealing();
		m_currentTime += Time.deltaTime;
		// The comparison is strict: a time of 2 needs more than 2 seconds of accumulated frame
		// time.
		if(m_currentTime > m_timeToHeal)
		{
			GetAvatar().GetHealthState().GetDamageFlash().StopHealingFlash(true);
			GetAvatar().GetHealthState().HealMedKit();
			item.GetComponent<MedicalKit>().UseCharge();
			return InstructionBaseRunResult.IsFinished;
		}
		return InstructionBaseRunResult.IsStillRunning;
	}
}
