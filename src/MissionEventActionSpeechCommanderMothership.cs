/*
 * Queues the lines of m_namedTextForSpeechFighterBay as top-bar speech from the command speaker.
 * Each line is delayed by m_initialDelay plus its index times m_delayBetweenLines.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class MissionEventActionSpeechCommanderMothership : MissionEventAction {

	[SerializeField]
	[NamedText]
	private string[] m_namedTextForSpeechNoFighterBay;
	[SerializeField]
	[NamedText]
	private string[] m_namedTextForSpeechFighterBay;
	[SerializeField]
	[FormerlySerializedAs("m_delay")]
	private float m_initialDelay;
	[SerializeField]
	private float m_delayBetweenLines;

	public override void PerformAction() {
		int delayadd = 0;
		foreach (string text in m_namedTextForSpeechFighterBay) {

			// With an initial delay of 1 and a spacing of 6, lines start at 1, 7 and 13 seconds.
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
