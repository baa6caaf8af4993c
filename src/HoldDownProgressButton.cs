/*
 * A button that must be held for m_holdTime seconds before OnChargeFinish fires. PressDown resets
 * progress and posts a start sound. While the button is held, Update advances progress, feeds the
 * fraction to the radial sprite and to an audio parameter, and on reaching the hold time fires the
 * callback once and posts a completion sound. Letting go early through PressUp, Release or
 * disabled interaction resets the state, and posts a stop sound only if the charge had not
 * completed.
 */
using System;
using UnityEngine;
using WingroveAudio;

public class HoldDownProgressButton :  StandardButton
{
    [SerializeField]
    tk2dRadialSprite m_radialSpriteForButtonPress;

    [SerializeField]
    float m_holdTime;

    [SerializeField]
    WingroveAudioVoice m_audioVoice;


    bool m_isDown;
    float m_progress;

    /// <summary>
    /// Set once the charge completes, so the callback fires only once per press and the stop sound
    /// is skipped on the later release.
    /// </summary>
    bool m_didActivate;


    public Action OnChargeFinish;

    public override void PressDown()
    {
        base.PressDown();
        WingroveRoot.Instance.PostEventGO("HOLDDOWN_BUTTON_START", m_audioVoice.GetAudioVoiceTarget());
        m_isDown = true;
        m_progress = 0f;
        m_didActivate = false;
    }
    public override void PressUp()
    {
        base.PressUp();
        if (!m_didActivate)
        {
            WingroveRoot.Instance.PostEventGO("HOLDDOWN_BUTTON_STOP", m_audioVoice.GetAudioVoiceTarget());
        }
        m_isDown = false;
        m_progress = 0f;
        m_didActivate = false;
    }

    public override void Release()
    {
        base.Release();
        if (!m_didActivate)
        {
            WingroveRoot.Instance.PostEventGO("HOLDDOWN_BUTTON_STOP", m_audioVoice.GetAudioVoiceTarget());
        }
        m_isDown = false;
        m_progress = 0f;
        m_didActivate = false;
    }

    private void Update()
    {
        if(m_isDown && !m_didActivate)
        {
            // The fraction is read before this frame's increment, so the first held frame reports
            // 0. With a 2 second hold and 1 second held, it reports 0.5.
            WingroveRoot.Instance.SetParameterForGameObject(AudioNames.UIAudioEvents.VoiceParameters.CacheVal_ButtonholdProgress(), m_audioVoice.GetAudioVoiceTarget(), Mathf.Clamp01(m_progress / m_holdTime));
            m_radialSpriteForButtonPress.SetValue(m_progress / m_holdTime);
            m_progress += Time.deltaTime;
            if(m_progress >= m_holdTime)
            {
                m_didActivate = true;
                if(OnChargeFinish != null)
                {
                    OnChargeFinish();
                }
                // Clearing m_isDown stops further accumulation. m_didActivate stays true until the
                // next press or release.
                m_isDown = false;
                WingroveRoot.Instance.PostEventGO("HOLDDOWN_BUTTON_COMPLETE", m_audioVoice.GetAudioVoiceTarget());

            }
        }
        else
        {
            m_radialSpriteForButtonPress.SetValue(0f);
        }
    }

    public override void OnInteractionEnabledChange(bool enabledChange)
    {
        base.OnInteractionEnabledChange(enabledChange);
        if(!enabledChange)
        {
            if(m_isDown)
            {
                // Only a held button is released, so an idle button posts no stop sound when
                // interaction is turned off.
                Release();
            }
            m_radialSpriteForButtonPress.SetValue(0f);
        }

    }

}
