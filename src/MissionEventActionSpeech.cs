/*
 * Queues each named text as a top-bar speech request from m_speaker. Each request carries the
 * localized processed text and the configured jabber event, and its delay makes the lines follow
 * one another.
 */
using UnityEngine;
using WingroveAudio;

public class MissionEventActionSpeech : MissionEventAction {

	[SerializeField]
	private float m_delay = 5.0f;
	[SerializeField]
	[NamedText]
	private string[] m_namedTextForSpeech;
	[SerializeField]
	private TopBarSpeaker m_speaker;
	[SerializeField]
	[AudioEventName]
	private string m_jabberMain;


	public override void PerformAction() {
		int delayadd = 0;
		foreach (string text in m_namedTextForSpeech) {
			// Line n is delayed by m_delay + n × 9.75 s. With the default 5 s, three lines start
			// at 5, 14.75 and 24.5 s.
			JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest(TopBarInfoQueue.TopBarRequest.Speech(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(text).GetProcessed(),
				m_speaker,
				"SPEECH_SHIP_EXTERNAL_START",
				m_jabberMain,
				"SPEECH_SHIP_EXTERNAL_STOP",
				JalreFen.Singleton<Jabberer>.Instance.GetStandardExternalSetting(),
				m_delay + delayadd * 9.75f,
				false,false));

			// delayadd is the line's index, so the fixed gap grows by one step per line.
			delayadd++;
		}
	}
}
