// Stand-in for the Wingrove audio package's ActiveCue: a handle to a started cue. It keeps the event
// that started it, its voice and the playback position the game sets; nothing is heard.
namespace WingroveAudio
{
    public class ActiveCue
    {
        private float m_timeNormalised;

        public ActiveCue(string eventName, IWingroveAudioVoice target)
        {
            EventName = eventName;
            Target = target;
            IsPlaying = true;
        }

        public string EventName { get; private set; }

        public IWingroveAudioVoice Target { get; private set; }

        public bool IsPlaying { get; private set; }

        public void SetTimeNormalised(float time)
        {
            m_timeNormalised = time;
        }

        public float GetTimeNormalised()
        {
            return m_timeNormalised;
        }

        public void Stop()
        {
            IsPlaying = false;
        }
    }
}
