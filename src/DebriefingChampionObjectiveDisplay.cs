/*
 * Shows one champion's debrief result as a coroutine. It fills in the name and portrait, waits,
 * then either marks the champion defeated or shows the escaped result. A defeat reveals the credit
 * and then research rewards, each after a pause and each added to the campaign save as shown.
 * Every pause goes through the debriefing screen's YieldFastForward, so that screen controls the
 * timing.
 */
using System.Collections;
using UnityEngine;
using WingroveAudio;

public class DebriefingChampionObjectiveDisplay : MonoBehaviour
{
	[SerializeField]
	private float m_preShowDelay = 0.5f;

	[SerializeField]
	private float m_postShowDelay = 0.5f;

	[SerializeField]
	private float m_rewardsDelay = 0.5f;

	[SerializeField]
	private TextSetter m_fullName;

	[SerializeField]
	private GameObject m_defeatedHierarchy;

	[SerializeField]
	private GameObject m_escapedHierarchy;

	[SerializeField]
	private WingroveAudioVoice m_audioVoice;

	[SerializeField]
	private Renderer m_portraitRenderer;

	[SerializeField]
	private GameObject m_rewardsResearchHierarchy;

	[SerializeField]
	private GameObject m_rewardsCreditsHierarchy;

	[SerializeField]
	private TextSetter m_researchValue;

	[SerializeField]
	private TextSetter m_creditsValue;

	private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_researchV = new ProcessedLanguageDataHelpers.ProcessedLanguageInt("{0:N0}", true);

	private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_creditsV = new ProcessedLanguageDataHelpers.ProcessedLanguageInt("{0:N0}", true);

	public IEnumerator DoShowStatus(PhasmidChampionData forChampion, DebriefingScreenController dbs, bool isDefeated, int fundsReward, int researchReward)
	{
		m_fullName.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(forChampion.GetName()).GetProcessed());
		// The material is copied before the portrait texture is set, so other renderers sharing
		// the original keep their texture.
		m_portraitRenderer.sharedMaterial = Object.Instantiate(m_portraitRenderer.sharedMaterial);
		m_portraitRenderer.sharedMaterial.mainTexture = forChampion.GetCharacterIcon();
		// The pre-show and post-show waits yield the enumerator directly, while the reward waits
		// run it through StartCoroutine on this object.
		yield return dbs.YieldFastForward(m_preShowDelay);
		if (isDefeated)
		{
			WingroveRoot.Instance.PostEvent("DEBRIEF_OBJECTIVE_COMPLETE");
			m_defeatedHierarchy.SetActive(value: true);
			yield return StartCoroutine(dbs.YieldFastForward(m_rewardsDelay));
			m_creditsV.SetValue(fundsReward);
			m_creditsValue.SetText(m_creditsV.GetProcessed());
			m_rewardsCreditsHierarchy.SetActive(value: true);
			// Credits are saved as soon as they are shown; research is saved only after the next
			// pause, so stopping the coroutine in between leaves it ungranted.
			JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().ModifyCredits(fundsReward);
			yield return StartCoroutine(dbs.YieldFastForward(m_rewardsDelay));
			m_researchV.SetValue(researchReward);
			m_researchValue.SetText(m_researchV.GetProcessed());
			m_rewardsResearchHierarchy.SetActive(value: true);
			JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().ModifyResearch(researchReward);
		}
		else
		{
			WingroveRoot.Instance.PostEvent("DEBRIEF_OBJECTIVE_FAIL");
			m_escapedHierarchy.SetActive(value: true);
		}
		yield return dbs.YieldFastForward(m_postShowDelay);
	}
}
