/*
 * Posts the idle and death Wingrove audio events on this character's voice target, as requested by
 * the boarder controller and search instructions.
 */
using UnityEngine;
using WingroveAudio;

public class EnemyBoarderVoiceAudio : MonoBehaviour
{
	[SerializeField]
	private WingroveAudioVoice m_audioVoice;

	public void DoIdleAudio()
	{
		WingroveRoot.Instance.PostEventGO("PHASMID_IDLE_AUDIO", m_audioVoice.GetAudioVoiceTarget());
	}

	public void DoDefeatAudio()
	{
		WingroveRoot.Instance.PostEventGO("PHASMID_DEATH_AUDIO", m_audioVoice.GetAudioVoiceTarget());
	}
}
