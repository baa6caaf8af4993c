/*
 * Plays one objective's debrief as a coroutine: it shows the description, waits, then reveals
 * success or failure. On success it reveals the credits and then the research reward, each after
 * its own delay, and adds each one to the campaign save data as it appears. Every wait goes
 * through the controller's fast-forward-aware delay.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using JalreFen;
using UnityEngine;
using WingroveAudio;

public class DebriefingObjectiveDisplay : MonoBehaviour
{
    [SerializeField]
	private TextSetter					m_descriptionText;
	[SerializeField]
	private GameObject					m_successHierarchy;
	[SerializeField]
	private GameObject					m_failureHierarchy;
	[SerializeField]
	private GameObject					m_backgroundToHide;
	[SerializeField]
	private float						m_preDisplayTime = 2f;
	[SerializeField]
	private float						m_postDisplayTime = 2f;
	[SerializeField]
	private GameObject					m_rewardsResearchHierarchy;
	[SerializeField]
	private GameObject					m_rewardsCreditsHierarchy;
	[SerializeField]
	private TextSetter					m_researchValue;
	[SerializeField]
	private TextSetter					m_creditsValue;
	[SerializeField]
	private float						m_rewardsDelay = 0.5f;

	/// <summary>
	/// The {0:N0} format adds group separators to the reward amounts, so 12500 shows with a
	/// thousands separator.
	/// </summary>
	private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_researchV = new ProcessedLanguageDataHelpers.ProcessedLanguageInt("{0:N0}", true);
	private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_creditsV = new ProcessedLanguageDataHelpers.ProcessedLanguageInt("{0:N0}", true);

	public IEnumerator DoStatus(ProcessedLanguageData.ProcessedString description, bool success, int researchReward, int fundsReward, DebriefingScreenController dsc)
	{
		m_descriptionText.SetText(description);

		yield return StartCoroutine(dsc.YieldFastForward(m_preDisplayTime));

		// The background is hidden only after the pre-display wait, so the description is seen on
		// its own first.
		m_backgroundToHide.SetActive(false);

		if(success)
		{
			WingroveRoot.Instance.PostEvent("DEBRIEF_OBJECTIVE_COMPLETE");
			m_successHierarchy.SetActive(true);

			yield return StartCoroutine(dsc.YieldFastForward(m_rewardsDelay));

			m_creditsV.SetValue(fundsReward);
			m_creditsValue.SetText(m_creditsV.GetProcessed());
			m_rewardsCreditsHierarchy.SetActive(true);
			// Credits reach the save data when they are shown, before the research delay, so
			// stopping this coroutine in between grants the credits but not the research.
			SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyCredits(fundsReward);

			yield return StartCoroutine(dsc.YieldFastForward(m_rewardsDelay));

			m_researchV.SetValue(researchReward);
			m_researchValue.SetText(m_researchV.GetProcessed());
			m_rewardsResearchHierarchy.SetActive(true);
			SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyResearch(researchReward);
		}
		else
		{
			WingroveRoot.Instance.PostEvent("DEBRIEF_OBJECTIVE_FAIL");
			m_failureHierarchy.SetActive(true);
		}

		// The failure branch grants nothing; both outcomes end with the same post-display wait.
		yield return StartCoroutine(dsc.YieldFastForward(m_postDisplayTime));
	}
}
