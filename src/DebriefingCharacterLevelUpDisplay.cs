/*
 * Drives one crew member's card on the debriefing screen. SetUp fills in the name, role and a
 * pooled portrait, and sets the skill bars from the member's current XP. DoShowStatus then shows
 * death, survival or a rescue-wheel spin, and stores the spin's outcome for WasRescued. DoXPUp
 * starts a coroutine that feeds XP into the primary role, and the secondary role if there is one,
 * a frame at a time; on each level-up it refreshes the bars, the audio parameter and the
 * new-ability lists. Callers poll IsGivingXP to learn when it is done and read the unlocked skills
 * from GetUnlockSkills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using I2.Loc;
using JalreFen;
using GarvoFen;
using UnityEngine;
using WingroveAudio;
using Random = UnityEngine.Random;

public class DebriefingCharacterLevelUpDisplay : MonoBehaviour
{
	[SerializeField]
	private TextSetter		m_fullName;
	[SerializeField]
	private CrewMemberDebriefRoleDisplay	m_roleDisplay;

	[SerializeField]
	private float m_preShowDelay = 0.5f;
	[SerializeField]
	private float m_postShowDelay = 0.5f;

	[SerializeField]
	private ScalingProgressBar		m_primarySkillProgress;
	[SerializeField]
	private ScalingProgressBar		m_secondarySkillProgress;
	
	[SerializeField]
	private GameObject	m_primarySkilllevelUpEffectEnable;
	[SerializeField]
	private GameObject	m_secondarySkilllevelUpEffectEnable;

	[SerializeField]
	private GameObject	m_defaultHierarchy;
	[SerializeField]
	private GameObject	m_killedHierarchy;
	[SerializeField]
	private GameObject	m_missingHierarchy;
	[SerializeField]
	private GameObject m_survivedHierarchy;
	[SerializeField]
	private GameObject m_rescueWheelHierarchy;
	[SerializeField]
	private GameObject m_manuallyRescuedHierarchy;
	[SerializeField]
	private GameObject m_skillsHierarchy;

	[SerializeField]
	private Transform	m_rescueWheelRotation;
	[SerializeField]
	private TextSetter	m_rescueValueText;
	[SerializeField]
	private TextSetter	m_deathValueText;
	[SerializeField]
	private tk2dRadialSprite	m_rescueValue;

	/// <summary>
	/// Localised integer holders for the rescue and death percentages on the wheel; their processed
	/// text is what the two TextSetters display.
	/// </summary>
	private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_rescueValueT = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
	private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_deathValueT = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
	
	[SerializeField]
	private WingroveAudioVoice			m_audioVoice;

	[SerializeField]
	private Renderer				m_portraitRenderer;

	/// <summary>
	/// DoXPUpCoroutine clamps xpToGive / m_xpRateDivisor to 0..1 and lerps between min and max to
	/// get XP per second, so bigger rewards drain faster; with the defaults, 25 XP gives 0.5 and a
	/// rate of 325 per second.
	/// </summary>
	[SerializeField]
	private float		m_xpRateMin = 50f;
	[SerializeField]
	private float		m_xpRateMax = 600f;
	[SerializeField]
	private float		m_xpRateDivisor = 50f;

	[SerializeField]
	private GameObject				m_newAbilityItem;
	[SerializeField]
	private LayoutGrid m_newAbilityLayoutGridPrimary;
	[SerializeField]
	private LayoutGrid m_newAbilityLayoutGridSecondary;
	
	private CrewMemberData		m_crewMember;
	private DebriefingScreenController	m_debriefingController;
	private bool					m_wasRescued;
	/// <summary>
	/// Set by DoXPUp before its coroutine starts and cleared when the coroutine ends, so IsGivingXP
	/// is true for the whole animation.
	/// </summary>
	private bool	m_isGivingXP = false;

	/// <summary>
	/// Every skill unlocked during XP gain, paired with the role that unlocked it; AddSkills
	/// appends to it and GetUnlockSkills hands out this same list.
	/// </summary>
	private List<KeyValuePair<CrewSkillAbilityBool, CrewRoleTypeData>> m_newSkills = new List<KeyValuePair<CrewSkillAbilityBool, CrewRoleTypeData>>();

	private JalreFen.TexturePool.ActiveTexture m_currentPortrait;

	public void SetUp(CrewMemberData forCrewMember, DebriefingScreenController dbs, bool wasRescuedByCrew)
	{
		m_debriefingController = dbs;
		m_crewMember			= forCrewMember;
		
		m_roleDisplay.Setup(forCrewMember);
		m_fullName.SetText(forCrewMember.GetFullName());

		// Releases the portrait held from an earlier SetUp before taking a new one, so each Use on
		// the pooled texture is matched by one StopUse; OnDestroy releases the last one.
		if (m_currentPortrait != null)
		{
			m_currentPortrait.StopUse();
			m_currentPortrait = null;
		}
		m_currentPortrait = forCrewMember.GetPortraitPictureTexture();
		m_currentPortrait.Use();

		// instance material
		m_portraitRenderer.sharedMaterial = Instantiate(m_portraitRenderer.sharedMaterial); 
		// change texture to portrait
		m_portraitRenderer.sharedMaterial.mainTexture = m_currentPortrait.GetTexture();

		// SetUpXPBars
		SetXPBars();

		// A member rescued by the crew skips the skills view and shows only the manually-rescued
		// panel.
		if (wasRescuedByCrew) {

			WingroveRoot.Instance.PostEvent("DEBRIEF_OBJECTIVE_COMPLETE");

			m_skillsHierarchy.SetActive(false);
			m_defaultHierarchy.SetActive(false);
			m_manuallyRescuedHierarchy.SetActive(true);
		}
	}

	void OnDestroy() 
	{
		if (m_currentPortrait != null)
		{
			m_currentPortrait.StopUse();
			m_currentPortrait = null;
		}
	}

	public List<KeyValuePair<CrewSkillAbilityBool, CrewRoleTypeData>> GetUnlockSkills()
	{
		return m_newSkills;
	}

	/// <summary>
	/// Bars show progress within the current level, as the catalogue computes it from total XP; the
	/// secondary bar is left untouched when there is no secondary role.
	/// </summary>
	private void SetXPBars()
	{
		int primaryXP = m_crewMember.GetRolePrimary().GetXP();
		float primaryLevelProgress = CrewRoleCatalogue.Instance.GetLevelProgress(primaryXP);

		m_primarySkillProgress.SetValue(primaryLevelProgress);

		if (m_crewMember.GetRoleSecondary() != null) {

			int secondaryXP = m_crewMember.GetRoleSecondary().GetXP();
			float secondaryLevelProgress = CrewRoleCatalogue.Instance.GetLevelProgress(secondaryXP);

			m_secondarySkillProgress.SetValue(secondaryLevelProgress);
		}
	}
	

	public bool WasRescued()
	{
		return m_wasRescued;
	}

	/// <summary>
	/// Death takes priority over recovery, and the plain survived panel appears only when neither
	/// flag is set; a recovery runs the wheel to completion before the closing delay.
	/// </summary>
	public IEnumerator DoShowStatus(bool isDead, bool isRecovery, float recoveryChance, float recoveryChanceBase)
	{
		m_defaultHierarchy.SetActive(false);

		yield return m_debriefingController.YieldFastForward(m_preShowDelay);

		if(isDead)
		{
			WingroveRoot.Instance.PostEvent("DEBRIEF_CREW_DEAD");
			m_killedHierarchy.SetActive(true);
		}
		else if (isRecovery)
		{
			yield return StartCoroutine(DoRescue(recoveryChance, recoveryChanceBase));
		}
		else
		{
			WingroveRoot.Instance.PostEvent("DEBRIEF_CREW_SURVIVE");
			m_survivedHierarchy.SetActive(true);
		}

		yield return m_debriefingController.YieldFastForward(m_postShowDelay);
	}
	

	/// <summary>
	/// Shows the rescue and death odds, spins the wheel to a random stop and sets m_wasRescued when
	/// the stop falls within the rescue share.
	/// </summary>
	private IEnumerator DoRescue(float recoveryChance, float recoveryChanceBase)
	{
		m_rescueWheelHierarchy.SetActive(true);

		int rescuePercentage = Mathf.RoundToInt(recoveryChance * 100f);
		m_rescueValueT.SetValue(rescuePercentage);
		m_deathValueT.SetValue(100 - rescuePercentage);

		m_rescueValueText.SetText(m_rescueValueT.GetProcessed());
		m_deathValueText.SetText(m_deathValueT.GetProcessed());

		// The radial fill covers the death share, 1 - recoveryChance, so 0.6 fills 40% of the
		// wheel.
		m_rescueValue.SetValue(1f - recoveryChance);

		// Raising a 0..1 roll to the power 1.5 pulls it toward 0, so the roll lands below
		// recoveryChance with probability recoveryChance^(2/3), about 0.71 for a chance of 0.6.
		float randomPercentage = Mathf.Pow(Random.Range(0f, 1f), 1.5f);

		// Moves the roll away from the boundary but keeps it on the same side: with chance 0.6, a
		// success lands in 0.15..0.45 and a failure in 0.7..0.9. The later <= test therefore gives
		// the same outcome as this one.
		if (randomPercentage < recoveryChance) {
			randomPercentage = (randomPercentage + recoveryChance / 2f) / 2f;
		} else {
			float center = (recoveryChance + 1f) / 2f;
			randomPercentage = (randomPercentage + center) / 2f;
		}

		// Starting at 800 to 1160 degrees and easing down to a result angle of 0 to 360 guarantees
		// at least 440 degrees of visible spin.
		float startingAngle = 800f + Random.Range(0f, 360f);

		m_rescueWheelRotation.localRotation = Quaternion.Euler(0f, 0f, -startingAngle);

		float resultAng = randomPercentage * 360f;

		WingroveRoot.Instance.PostEvent("WHEELSPIN_START");

		float timer = 0f;
		while (timer < 1f) {
			yield return null;
			// The timer runs 0 to 1, so the spin lasts about 2 seconds normally and about 0.2
			// seconds while fast-forwarding; clamping it keeps SmoothStep from overshooting.
			timer += Time.deltaTime * (m_debriefingController.IsFastForwarding() ? 5f : 0.5f);
			if (timer > 1f) {
				timer = 1f;
			}
			m_rescueWheelRotation.localRotation = Quaternion.Euler(0f, 0f, -Mathf.SmoothStep(startingAngle, resultAng, timer));
		}
		// Snaps to the exact result angle after the loop so the final pose does not depend on the
		// last frame's timer.
		m_rescueWheelRotation.localRotation = Quaternion.Euler(0f, 0f, -resultAng);

		WingroveRoot.Instance.PostEvent("WHEELSPIN_END");

		if (randomPercentage <= recoveryChance) {
			m_wasRescued = true;
		}

		yield return m_debriefingController.YieldFastForward(m_preShowDelay);

		m_rescueWheelHierarchy.SetActive(false);
		if (m_wasRescued) {
			WingroveRoot.Instance.PostEvent("DEBRIEF_CREW_SURVIVE");
			m_survivedHierarchy.SetActive(true);
		} else {
			WingroveRoot.Instance.PostEvent("DEBRIEF_CREW_DEAD");
			// A failed rescue shows the missing panel, not the killed one.
			m_missingHierarchy.SetActive(true);
		}
	}

	public bool IsGivingXP()
	{
		return m_isGivingXP;
	}

	/// <summary>
	/// The flag is raised here, before the coroutine's first frame, so a caller polling IsGivingXP
	/// right after this call already sees true.
	/// </summary>
	public void DoXPUp(int xpToGive)
	{
		m_isGivingXP = true;
		StartCoroutine(DoXPUpCoroutine(xpToGive));
	}

	/// <summary>
	/// Records each skill with its role and adds a labelled item to the given grid, repositioning
	/// the grid after each one. A level-up may pass several skills, or none.
	/// </summary>
	private void AddSkills(CrewRoleTypeData crtd, List<CrewSkillAbilityBool> skills, LayoutGrid layoutGrid) {
		foreach (CrewSkillAbilityBool csa in skills) {

			KeyValuePair<CrewSkillAbilityBool, CrewRoleTypeData> newSkill = new KeyValuePair<CrewSkillAbilityBool, CrewRoleTypeData>(csa, crtd);
			this.m_newSkills.Add(newSkill);

			GameObject cur = Instantiate(m_newAbilityItem);
			cur.transform.parent = layoutGrid.transform;
			cur.GetComponentInChildren<TextSetter>().SetTextFromLanguageString(csa.GetTitleNamedText());

			layoutGrid.RepositionChildren();
		}
	}

	private IEnumerator DoXPUpCoroutine(int xpToGive)
	{
		// Example: 100 XP with a divisor of 50 clamps to 1, so the full m_xpRateMax rate is used.
		float xpRateLinearity = Mathf.Clamp01(xpToGive / m_xpRateDivisor);
		float xpRate = Mathf.Lerp(m_xpRateMin, m_xpRateMax, xpRateLinearity);

		// If we have a secondary skill & either are max level we skip the xp gain
		if (m_crewMember.GetRoleSecondary() != null) {
			if (CrewRoleCatalogue.Instance.IsMaxLevel(m_crewMember.GetRolePrimary().GetXP()) && CrewRoleCatalogue.Instance.IsMaxLevel(m_crewMember.GetRoleSecondary().GetXP())) {
				xpToGive = 0;
			}
		} else if (CrewRoleCatalogue.Instance.IsMaxLevel(m_crewMember.GetRolePrimary().GetXP())) {
			xpToGive = 0;
		}

		// i counts the XP still to hand out. It is 0 when the roles are already maxed, so the loop
		// and the start and end audio events are skipped.
		int	i = xpToGive;

		if (xpToGive > 0)
		{
			WingroveRoot.Instance.PostEventGO("DEBRIEF_CREW_XPUP_START", m_audioVoice.GetAudioVoiceTarget());
		}

		while (i > 0)
		{
			// Each frame gives deltaTime × rate, or ten times that while fast-forwarding, rounded
			// up and capped at what remains. At a rate of 325 and a 0.016 s frame that is 6 XP.
			int	toGive = Mathf.Min(Mathf.CeilToInt((m_debriefingController.IsFastForwarding() ? Time.deltaTime * 10f : Time.deltaTime) * xpRate), i);
			i -= toGive;

			bool leveledUp = false;

			// The level is captured before the XP is applied so a change in level can be detected
			// afterwards.
			int oldPri = CrewRoleCatalogue.Instance.GetLevelZeroBased(m_crewMember.GetRolePrimary().GetXP());

			// If we have a secondary skill. Split our xp.
			if (m_crewMember.GetRoleSecondary() != null) {

				int oldSec = CrewRoleCatalogue.Instance.GetLevelZeroBased(m_crewMember.GetRoleSecondary().GetXP());

				// An odd chunk gives its extra point to the secondary role: 5 XP splits as 2
				// primary and 3 secondary.
				int priXP = Mathf.FloorToInt(toGive / 2f);
				int secXP = toGive - priXP;

				// If one role is already maxed, the whole chunk goes to the other, and the audio
				// progress parameter follows whichever role received XP.
				if (CrewRoleCatalogue.Instance.IsMaxLevel(m_crewMember.GetRolePrimary().GetXP())) {
					m_crewMember.GetRoleSecondary().ModifyXP(toGive);
					WingroveRoot.Instance.SetParameterForGameObject(AudioNames.UIAudioEvents.VoiceParameters.CacheVal_XpLevelProgress(), m_audioVoice.GetAudioVoiceTarget(), 
						CrewRoleCatalogue.Instance.GetLevelProgress(m_crewMember.GetRoleSecondary().GetXP()));
				} else if (CrewRoleCatalogue.Instance.IsMaxLevel(m_crewMember.GetRoleSecondary().GetXP())) {
					m_crewMember.GetRolePrimary().ModifyXP(toGive);
					WingroveRoot.Instance.SetParameterForGameObject(AudioNames.UIAudioEvents.VoiceParameters.CacheVal_XpLevelProgress(), m_audioVoice.GetAudioVoiceTarget(), 
						CrewRoleCatalogue.Instance.GetLevelProgress(m_crewMember.GetRolePrimary().GetXP()));
				} else {
					m_crewMember.GetRolePrimary().ModifyXP(priXP);
					m_crewMember.GetRoleSecondary().ModifyXP(secXP);
					WingroveRoot.Instance.SetParameterForGameObject(AudioNames.UIAudioEvents.VoiceParameters.CacheVal_XpLevelProgress(), m_audioVoice.GetAudioVoiceTarget(), 
						CrewRoleCatalogue.Instance.GetLevelProgress(m_crewMember.GetRolePrimary().GetXP()));
				}

				// result
				int resPrimary = CrewRoleCatalogue.Instance.GetLevelZeroBased(m_crewMember.GetRolePrimary().GetXP());

				// did we level up, get new skills
				if (resPrimary != oldPri) {
					CrewRoleTypeData ctd = CrewRoleCatalogue.Instance.GetCrewRole(m_crewMember.GetRolePrimary().GetRoleType());
					// One chunk can cross more than one level, so the skills come from the whole
					// range between the old and new level.
					AddSkills(ctd, ctd.GetSkillAbilitiesBetweenLevels(oldPri, resPrimary), m_newAbilityLayoutGridPrimary);
					leveledUp = true;
				}

				int resSecondary = CrewRoleCatalogue.Instance.GetLevelZeroBased(m_crewMember.GetRoleSecondary().GetXP());

				if (resSecondary != oldSec) {
					CrewRoleTypeData ctd = CrewRoleCatalogue.Instance.GetCrewRole(m_crewMember.GetRoleSecondary().GetRoleType());
					AddSkills(ctd, ctd.GetSkillAbilitiesBetweenLevels(oldSec, resSecondary), m_newAbilityLayoutGridSecondary);
					leveledUp = true;
				}


				// If both are max, we set the ctr to zero (boost extra xp)
				if (CrewRoleCatalogue.Instance.IsMaxLevel(m_crewMember.GetRolePrimary().GetXP()) && CrewRoleCatalogue.Instance.IsMaxLevel(m_crewMember.GetRoleSecondary().GetXP())) {
					// Once both roles are maxed, the loop stops and any XP not yet given is
					// dropped.
					i = 0;
				}

			// Otherwise, we just add it all to the primary
			} else {
				m_crewMember.GetRolePrimary().ModifyXP(toGive);

				int resPrimary = CrewRoleCatalogue.Instance.GetLevelZeroBased(m_crewMember.GetRolePrimary().GetXP());

				// did we level up, get new skills
				if (resPrimary != oldPri) {
					CrewRoleTypeData ctd = CrewRoleCatalogue.Instance.GetCrewRole(m_crewMember.GetRolePrimary().GetRoleType());
					AddSkills(ctd, ctd.GetSkillAbilitiesBetweenLevels(oldPri, resPrimary), m_newAbilityLayoutGridPrimary);
					leveledUp = true;
				}

				WingroveRoot.Instance.SetParameterForGameObject(AudioNames.UIAudioEvents.VoiceParameters.CacheVal_XpLevelProgress(), m_audioVoice.GetAudioVoiceTarget(), 
					CrewRoleCatalogue.Instance.GetLevelProgress(m_crewMember.GetRolePrimary().GetXP()));

				if (CrewRoleCatalogue.Instance.IsMaxLevel(m_crewMember.GetRolePrimary().GetXP()))
				{
					// With only a primary role, reaching max level also ends the loop and drops
					// the rest.
					i = 0;
				}
			}

			// Bars are refreshed every frame; the role display is rebuilt only when a level
			// changed, so it can show the new rank.
			SetXPBars();
			if(leveledUp)
			{
				WingroveRoot.Instance.PostEvent("DEBRIEF_CREW_LEVELUP");
				m_roleDisplay.Setup(m_crewMember);
			}

			yield return null;
		}
		// The end event is posted only when the start event was, keeping them paired.
		if (xpToGive > 0)
		{
			WingroveRoot.Instance.PostEventGO("DEBRIEF_CREW_XPUP_END", m_audioVoice.GetAudioVoiceTarget());
		}
		m_isGivingXP = false;
	}
}
