/*
 * Ducks audio while the credits are enabled, and loads the main menu once the populator reports
 * that it is done.
 */
using JalreFen;
using UnityEngine;
using WingroveAudio;

public class CreditsScreen : MonoBehaviour
{
	[SerializeField]
	private CreditsPopulator m_credits;

	private bool m_hasLoaded;

	private void OnEnable()
	{
		WingroveRoot.Instance.PostEvent("CREDITS_DUCK_START");
	}

	private void OnDisable()
	{
		WingroveRoot.Instance.PostEvent("CREDITS_DUCK_STOP");
	}

	private void Update()
	{
		if (m_credits.IsDone() && !m_hasLoaded)
		{
			// Set before the load so that later Update calls, while IsDone stays true, do not
			// request the scene again.
			m_hasLoaded = true;
			Singleton<GameSceneLoader>.Instance.LoadToScene("MainMenu", null);
		}
	}
}
