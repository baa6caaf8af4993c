/*
 * Plays the end-game victory sequence, one first completion at a time, and then opens the credits
 * screen. OnEnable selects every champion defeat plus the mission completions listed in
 * m_missionEndingsToShow, keeping the save data's order. The ShowFirstCompletions coroutine
 * renders a ship-and-crew photo for each one through a pooled texture. It fills the title, ship
 * name and crew panels, fades them in and out, and moves to the next camera. The pooled texture is
 * released when the next completion starts, and permanently on disable.
 */
using System.Collections;
using System.Collections.Generic;
using Common;
using JalreFen;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using WingroveAudio;

public class EndGameSequenceShowVictories : MonoBehaviour
{
	[SerializeField]
	private float m_timePerCompletion = 4f;

	[SerializeField]
	private List<string> m_missionEndingsToShow;

	/// <summary>
	/// Parallel to m_missionEndingsToShow: the title for a mission is found at that mission's index
	/// in the list.
	/// </summary>
	[SerializeField]
	[NamedText]
	private string[] m_missionEndingTitles;

	[SerializeField]
	[NamedText]
	private string m_championEndTitle;

	[SerializeField]
	private TextSetter m_titleTextSetter;

	[SerializeField]
	private TextSetter m_shipNameTextSetter;

	[SerializeField]
	private Renderer m_renderer;

	[SerializeField]
	private GameObject m_showHierarchy;

	[SerializeField]
	private BattleStationCrewPanel[] m_crewDetails;

	[SerializeField]
	private UIScreen m_creditsScreen;

	[SerializeField]
	private GameObject[] m_WinSequenceCameras;

	[SerializeField]
	private GameObject m_letterbox;

	/// <summary>
	/// Filled in OnEnable and walked in order by the coroutine.
	/// </summary>
	private List<SaveData.FirstCompletionDetails> m_completionsToShow = new List<SaveData.FirstCompletionDetails>();

	/// <summary>
	/// The pooled photo texture currently on m_renderer, or null when none is held.
	/// </summary>
	private TexturePool.ActiveTexture m_activeTexture;

	private void OnEnable()
	{
		List<SaveData.FirstCompletionDetails> allFirstCompletions = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetAllFirstCompletions();
		foreach (SaveData.FirstCompletionDetails completion in allFirstCompletions)
		{
			if (completion.m_isChampionDefeat)
			{
				m_completionsToShow.Add(completion);
			}
			else if (m_missionEndingsToShow.Contains(completion.m_missionReference))
			{
				m_completionsToShow.Add(completion);
			}
		}
		// The copy means changing mainTexture below affects only this renderer.
		m_renderer.sharedMaterial = UnityEngine.Object.Instantiate(m_renderer.sharedMaterial);
		StartCoroutine(ShowFirstCompletions());
	}

	private void OnDisable()
	{
		if (m_activeTexture != null)
		{
			m_activeTexture.StopUsePermanent();
			m_activeTexture = null;
		}
	}

	private IEnumerator ShowFirstCompletions()
	{
		m_letterbox.CustomActivate(true);
		WingroveRoot.Instance.PostEvent("BATTLESTATION_MUSIC_STOP");
		WingroveRoot.Instance.PostEvent("MUSIC_CREDITS_01");
		int camIndex = 0;
		m_WinSequenceCameras[0].SetActive(true);
		foreach (SaveData.FirstCompletionDetails completion in m_completionsToShow)
		{
			if (m_activeTexture != null)
			{
				m_activeTexture.StopUse();
				m_activeTexture = null;
			}
			if (completion.m_isChampionDefeat)
			{
				PhasmidChampionData champion = Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetCampaignData()
					.GetChampion(completion.m_championReference);
				// The champion's processed name is passed into the processed champion-ending
				// title.
				m_titleTextSetter.SetText(Singleton<LanguageCatalogue>.Instance.GetNamedText(m_championEndTitle).GetProcessed(Singleton<LanguageCatalogue>.Instance.GetNamedText(champion.GetName()).GetProcessed()));
			}
			else
			{
				int index = m_missionEndingsToShow.IndexOf(completion.m_missionReference);
				m_titleTextSetter.SetTextFromLanguageString(m_missionEndingTitles[index]);
			}
			// The new object is only a key: the photo booth renders under it, and the texture pool
			// returns the matching texture for it.
			object taskId = new object();
			Singleton<ShipAndCrewPhotoBooth>.Instance.UpdateFor(completion.m_crewUsedToComplete, completion.m_shipUsedToComplete, taskId, 512, 512);
			m_shipNameTextSetter.SetText(completion.m_shipUsedToComplete.GetShipName());
			m_activeTexture = Singleton<TexturePool>.Instance.GetAssociatedTexture(taskId);
			m_activeTexture.Use();
			m_renderer.sharedMaterial.mainTexture = m_activeTexture.GetTexture();
			int crewIndex = 0;
			// Crew members fill panels by position, so m_crewDetails needs at least as many panels
			// as the crew.
			foreach (CrewMemberData crewMember in completion.m_crewUsedToComplete)
			{
				m_crewDetails[crewIndex].SetUp(crewIndex, crewMember);
				crewIndex++;
			}
			// Each completion takes 0.5 + m_timePerCompletion + 0.5 seconds; with the default of
			// 4, that is 5 seconds.
			yield return new WaitForSeconds(0.5f);
			m_showHierarchy.CustomActivate(true);
			BattleStationCrewPanel[] crewDetails = m_crewDetails;
			foreach (BattleStationCrewPanel panel in crewDetails)
			{
				panel.gameObject.CustomActivate(true);
			}
			yield return new WaitForSeconds(m_timePerCompletion);
			crewDetails = m_crewDetails;
			foreach (BattleStationCrewPanel panel in crewDetails)
			{
				panel.gameObject.CustomActivate(false);
			}
			m_showHierarchy.CustomActivate(false);
			yield return new WaitForSeconds(0.5f);
			// Cameras cycle by modulo: with three cameras, leaving the third (index 2) activates
			// index 0 again.
			m_WinSequenceCameras[camIndex % m_WinSequenceCameras.Length].SetActive(false);
			int lastCamIndex = camIndex;
			camIndex = lastCamIndex + 1;
			m_WinSequenceCameras[camIndex % m_WinSequenceCameras.Length].SetActive(true);
		}
		// With no completions to show, this runs straight after the music and the first camera are
		// started.
		Singleton<UIScreenManager>.Instance.ShowScreen(m_creditsScreen);
	}
}
