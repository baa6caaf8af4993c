// Stand-in for the 2D Toolkit package's tk2dSpriteAnimator: keeps whether its clip is playing and
// the clip's frame rate; frames are not advanced.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
    [SerializeField]
    private float m_clipFps = 30f;

    private bool m_playing;

    public float ClipFps
    {
        get { return m_clipFps; }
        set { m_clipFps = value; }
    }

    public bool Playing
    {
        get { return m_playing; }
    }

    public void Play()
    {
        m_playing = true;
    }

    public void Stop()
    {
        m_playing = false;
    }

    public void StopAndResetFrame()
    {
        m_playing = false;
    }
}
