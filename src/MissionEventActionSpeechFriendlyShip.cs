/*
 * Has m_speaker speak each named text in turn. Line n is delayed by m_delay + n × 9.75 seconds,
 * and 10 is passed as the third DoSpeech argument.
 */
using UnityEngine;
using WingroveAudio;

public class MissionEventActionSpeechFriendlyShip : MissionEventAction
{
	[SerializeField]
	private float m_delay = 5.0f;
	[SerializeField]
	[NamedText]
	private string[] m_namedTextForSpeech;
	[SerializeField]
	private FriendlyShipSpeech m_speaker;

	public override void PerformAction()
	{
		int delayadd = 0;
		foreach (string text in m_namedTextForSpeech)
		{
			m_speaker.DoSpeech(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(text).GetProcessed(),
				m_delay + delayadd * 9.75f,
				10f);

			delayadd++;
		}
	}
}
