/*
 * Posts the start audio event on the voice's target when the object is enabled and the stop event
 * when it is disabled, so the sound follows the object's active state.
 */
using UnityEngine;
using WingroveAudio;

public class NonPlayerShipAudio : MonoBehaviour
{
    [SerializeField]
    private WingroveAudioVoice m_audioVoice = null;

    [SerializeField]
    [AudioEventName]
    private string m_startEvent = null;

    [SerializeField]
    [AudioEventName]
    private string m_stopEvent = null;

    private void OnEnable()
    {
        WingroveRoot.Instance.PostEventGO(m_startEvent, m_audioVoice.GetAudioVoiceTarget());
    }

    private void OnDisable()
    {
        WingroveRoot.Instance.PostEventGO(m_stopEvent, m_audioVoice.GetAudioVoiceTarget());
    }
}
