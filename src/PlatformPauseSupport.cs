using UnityEngine;
using WingroveAudio;
using JalreFen;

/// <summary>
/// This script is responsible for adding or removing a pause time modifier when the pause state changes.
/// </summary>
public class PlatformPauseSupport : MonoBehaviour
{
    private bool m_isPaused;
    /// <summary>
    /// The same modifier instance is added and removed, so removal matches the exact object that
    /// was added.
    /// </summary>
    private GameSpeedTimeManager.TimeModifier m_pause = new GameSpeedTimeManager.TimeModifier(0, true);
    private void Update()
    {
        // shouldPause is always false, so m_isPaused never leaves false and this block never runs.
        bool shouldPause = false;
        if ( shouldPause != m_isPaused )
        {
            if ( shouldPause )
            {
                Singleton<GameSpeedTimeManager>.Instance.AddTimeModifier(m_pause);
            }
            else
            {
                Singleton<GameSpeedTimeManager>.Instance.RemoveTimeModifier(m_pause);
            }

            m_isPaused = shouldPause;
        }
    }
}
