/*
 * Queues each named text as a top-bar speech request voiced by the queue's command speaker and
 * command jabber. The first line waits m_initialDelay, and each later line waits
 * m_delayBetweenLines more.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class MissionEventActionSpeechCommander : MissionEventAction {

	[SerializeField]
	[NamedText]
	private string[] m_namedTextForSpeech;
	[SerializeField]
	[FormerlySerializedAs("m_delay")]
	private float m_initialDelay;
	[SerializeField]
	private float m_delayBetweenLines;

	public override void PerformAction() {
		int delayadd = 0;
		foreach (string text in m_namedTextForSpeech) {

			// With an initial delay of 2 and a spacing of 8, three lines get delays of 2, 10 and
			// 18 seconds.
			JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest(TopBarInfoQueue.TopBarRequest.Speech(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(text).GetProcessed(),
				JalreFen.Singleton<TopBarInfoQueue>.Instance.GetCommandSpeaker(),
				"SPEECH_SHIP_EXTERNAL_START",
				JalreFen.Singleton<TopBarInfoQueue>.Instance.GetCommandJabberText(),
				"SPEECH_SHIP_EXTERNAL_STOP",
				JalreFen.Singleton<Jabberer>.Instance.GetStandardExternalSetting(),
				m_initialDelay + delayadd * m_delayBetweenLines,
				false,false));

			delayadd++;
		}
	}
}
