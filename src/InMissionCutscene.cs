/*
 * Runs a delayed in-mission cutscene when its mission event fires: after m_delaySeconds it calls
 * ShowInGameCutsceneHiddenUI with false, plays the animation, polls each frame until it stops,
 * then calls it with true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Playables;

public class InMissionCutscene : MissionEventAction
{
    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private float m_delaySeconds;

    public override void PerformAction()
    {
        StartCoroutine(DoCutscene());
    }

    private IEnumerator DoCutscene()
    {
        yield return new WaitForSeconds(m_delaySeconds);

        JalreFen.Singleton<ContextControl>.Instance.ShowInGameCutsceneHiddenUI(false);
        m_animation.Play();
        
        while (m_animation.isPlaying)
        {
            yield return null;
        }
        
        JalreFen.Singleton<ContextControl>.Instance.ShowInGameCutsceneHiddenUI(true);
    }
}
