// Stand-in for the Wingrove audio package's ActiveCue: a handle to a started cue. It keeps the event
// that started it and its voice; nothing is heard, so the playback position the game sets is not
// kept.
namespace WingroveAudio
{
    public class ActiveCue
    {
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
        }

        public void Stop()
        {
            IsPlaying = false;
        }
    }
}
