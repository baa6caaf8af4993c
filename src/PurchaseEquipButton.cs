/*
 * Turns presses on one configured input into a hold-to-confirm action: the hold must last longer
 * than m_holdTime seconds before the wrapped selectable receives PressUp. SendButtonEvent runs the
 * state machine from PressDown, Held and Release events, and Update redraws the radial fill each
 * frame from the shared m_heldCounter. Audio follows the same path: a start event on press, a
 * progress parameter from 0 to 1 while held, then either a confirm or a cancel event. SetPrice
 * decides whether a hold can start at all by enabling or disabling the selectable.
 */
using UnityEngine;

public class PurchaseEquipButton : UIInteractionFilter
{
    [SerializeField] UISelectable m_clickButton;
    [SerializeField] UIInteractionStack.PressedButton m_holdButton;
    [SerializeField] tk2dRadialSprite m_radialSpriteForButtonPress;
    [SerializeField] SetActiveWrapper m_radialSpriteActive;
    [SerializeField] TextSetter m_priceText;

    [SerializeField] float m_holdTime;
    [SerializeField] [WingroveAudio.AudioEventName] string m_audioStartEvent;
    [SerializeField] [WingroveAudio.AudioEventName] string m_audioConfirmEvent;
    [SerializeField] [WingroveAudio.AudioEventName] string m_audioCancelEvent;
    [SerializeField] [WingroveAudio.AudioParameterName] WingroveAudio.SerialisedParameter m_audioProgressParameter;
    [SerializeField] WingroveAudio.WingroveAudioVoice m_audioVoice;

    /// <summary>
    /// Seconds accumulated in the current hold; reset on press, release and cancel, but kept after
    /// a confirm, so the radial stays at its end until release.
    /// </summary>
    float m_heldCounter = 0;
    bool m_isDown;
    /// <summary>
    /// True once the hold has confirmed, which stops later Held events from counting or confirming
    /// again until the next Release.
    /// </summary>
    bool m_hasBeenPressed;
    /// <summary>
    /// Lets a SetPrice call made before Awake survive; otherwise Awake sets a zero, unaffordable
    /// price.
    /// </summary>
    private bool m_setPrice;

    private WingroveAudio.VoiceParameter m_cachedProgressParameter;

    private void Awake()
    {
        if (!m_setPrice)
        {
            SetPrice(0, false);
        }
        m_radialSpriteActive.SetActiveFast(false);
    }

    public void SetPrice(int price, bool canAfford)
    {
        m_setPrice = true;
        // The absolute value is shown, so a price of -250 displays the same as 250; the N0 pattern
        // gives no decimals and group separators.
        m_priceText.SetText(new ProcessedLanguageDataHelpers.ProcessedLanguageInt(Mathf.Abs(price), "{0:N0}", true).GetProcessed());
        // Disabling interaction here blocks new holds and, through the Held branch, cancels one
        // already in progress.
        m_clickButton.SetInteractionEnabled(canAfford);
    }

    public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
    {
        // Looked up on the first event and reused for every later progress update.
        if(m_cachedProgressParameter == null)
        {
            m_cachedProgressParameter = WingroveAudio.WingroveRoot.Instance.GetVoiceParameter(m_audioProgressParameter.m_parameterLookupName);
        }

        if(buttonEvent.m_buttonPressed == m_holdButton)
        {
            if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
            {
                if (m_isDown)
                {
                    WingroveAudio.WingroveRoot.Instance.PostEventGO(m_audioCancelEvent, m_audioVoice.GetAudioVoiceTarget());
                    m_clickButton.Release();
                }
                m_isDown = false;
                m_hasBeenPressed = false;
                m_heldCounter = 0;
                m_radialSpriteActive.SetActiveFast(false);
            }
            else if(buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
            {
                if (m_clickButton.IsInteractionEnabled())
                {
                    m_isDown = true;
                    m_hasBeenPressed = false;
                    m_heldCounter = 0;
                    m_radialSpriteActive.SetActiveFast(true);
                    m_clickButton.PressDown();
                    // Progress is set back to 0 before the start event is posted, so the sound
                    // begins from an empty state.
                    WingroveAudio.WingroveRoot.Instance.SetParameterForGameObject(m_cachedProgressParameter, m_audioVoice.GetAudioVoiceTarget(), 0);
                    WingroveAudio.WingroveRoot.Instance.PostEventGO(m_audioStartEvent, m_audioVoice.GetAudioVoiceTarget());
                }
            }
            else if(buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Held && !m_hasBeenPressed && m_isDown)
            {
                m_heldCounter += Time.deltaTime;
                // Example: with m_holdTime 2 and 0.5 seconds held the parameter is 0.25; the clamp
                // keeps it at 1 past the end.
                WingroveAudio.WingroveRoot.Instance.SetParameterForGameObject(m_cachedProgressParameter, m_audioVoice.GetAudioVoiceTarget(), Mathf.Clamp01(m_heldCounter / m_holdTime));
                if(!m_clickButton.IsInteractionEnabled())
                {
                    WingroveAudio.WingroveRoot.Instance.PostEventGO(m_audioCancelEvent, m_audioVoice.GetAudioVoiceTarget());
                    m_clickButton.Release();
                    m_isDown = false;
                    m_hasBeenPressed = false;
                    m_heldCounter = 0;
                    m_radialSpriteActive.SetActiveFast(false);
                }
                else if (m_heldCounter > m_holdTime)
                {
                    m_clickButton.PressUp();
                    m_isDown = false;
                    m_hasBeenPressed = true;
                    WingroveAudio.WingroveRoot.Instance.PostEventGO(m_audioConfirmEvent, m_audioVoice.GetAudioVoiceTarget());
                }
            }
            // Every event from the hold button is consumed, even ignored ones, while other buttons
            // fall through to filters below.
            return UIInteractionStack.EventResponse.BlockEventPass;
        }
        else
        {
            return UIInteractionStack.EventResponse.PassEventThrough;
        }
    }

    public void Update()
    {
        // The fill runs from 1 when idle down to 0 at the hold time; with m_holdTime 2 and 1.5
        // seconds held it is 0.25. It is not clamped.
        m_radialSpriteForButtonPress.SetValue(1 - (m_heldCounter / m_holdTime));
    }

    public override void OnLeaveInputStack()
    {
        // Leaving the input stack mid-hold cancels like a release, so the selectable is not left
        // pressed.
        if (m_isDown)
        {
            m_clickButton.Release();
            m_isDown = false;
            WingroveAudio.WingroveRoot.Instance.PostEventGO(m_audioCancelEvent, m_audioVoice.GetAudioVoiceTarget());
            m_hasBeenPressed = false;
            m_radialSpriteActive.SetActiveFast(false);
        }
    }

    public override void OnEnterInputStack()
    {
        
    }
}
