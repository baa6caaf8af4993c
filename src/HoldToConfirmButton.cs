/*
 * Turns a pad button into a hold-to-confirm action for a UI selectable. Pressing starts the press
 * and an audio event, and each Held event adds real time to a counter. The counter drives an audio
 * progress parameter and, in Update, a radial sprite. Passing m_holdTime confirms with PressUp.
 * Releasing early, disabling the button mid-hold, or leaving the input stack cancels with Release
 * and a cancel sound.
 */
using UnityEngine;
using WingroveAudio;

public class HoldToConfirmButton : UIInteractionFilter
{
	[SerializeField]
	private UISelectable m_clickButton;

	[SerializeField]
	private UIInteractionStack.PressedButton m_holdButton;

	[SerializeField]
	private tk2dRadialSprite m_radialSpriteForButtonPress;

	[SerializeField]
	private float m_holdTime;

	[AudioEventName]
	[SerializeField]
	private string m_audioStartEvent;

	[AudioEventName]
	[SerializeField]
	private string m_audioConfirmEvent;

	[AudioEventName]
	[SerializeField]
	private string m_audioCancelEvent;

	[AudioParameterName]
	[SerializeField]
	private SerialisedParameter m_audioProgressParameter;

	[SerializeField]
	private WingroveAudioVoice m_audioVoice;

	private VoiceParameter m_cachedProgressParameter;

	private float m_heldCounter;

	private bool m_isDown;

	/// <summary>
	/// Set after a confirm so further Held events do nothing until the button is released.
	/// </summary>
	private bool m_hasBeenPressed;

	public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
	{
		// Looked up once, on the first event, and reused after that.
		if (m_cachedProgressParameter == null)
		{
			m_cachedProgressParameter = WingroveRoot.Instance.GetVoiceParameter(m_audioProgressParameter.m_parameterLookupName);
		}
		// Only the configured button is consumed; every other button passes through to lower
		// filters.
		if (buttonEvent.m_buttonPressed == m_holdButton)
		{
			if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
			{
				// A release before the confirm counts as a cancel; after a confirm m_isDown is
				// already false, so no cancel sound plays.
				if (m_isDown)
				{
					WingroveRoot.Instance.PostEventGO(m_audioCancelEvent, m_audioVoice.GetAudioVoiceTarget());
					m_clickButton.Release();
				}
				m_isDown = false;
				m_hasBeenPressed = false;
				m_heldCounter = 0f;
			}
			else if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
			{
				if (m_clickButton.IsInteractionEnabled())
				{
					m_isDown = true;
					m_hasBeenPressed = false;
					m_heldCounter = 0f;
					m_clickButton.PressDown();
					WingroveRoot.Instance.SetParameterForGameObject(m_cachedProgressParameter, m_audioVoice.GetAudioVoiceTarget(), 0f);
					WingroveRoot.Instance.PostEventGO(m_audioStartEvent, m_audioVoice.GetAudioVoiceTarget());
				}
			}
			else if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Held && !m_hasBeenPressed && m_isDown)
			{
				// Dividing by timeScale undoes time scaling: at timeScale 0.5, a deltaTime of
				// 0.008 adds 0.016. When paused, unscaled time is used.
				float realDelta = ((!(Time.timeScale == 0f)) ? (Time.deltaTime / Time.timeScale) : Time.unscaledDeltaTime);
				m_heldCounter += realDelta;
				WingroveRoot.Instance.SetParameterForGameObject(m_cachedProgressParameter, m_audioVoice.GetAudioVoiceTarget(), Mathf.Clamp01(m_heldCounter / m_holdTime));
				// If the selectable becomes non-interactive mid-hold, the hold is cancelled
				// instead of confirmed.
				if (!m_clickButton.IsInteractionEnabled())
				{
					WingroveRoot.Instance.PostEventGO(m_audioCancelEvent, m_audioVoice.GetAudioVoiceTarget());
					m_clickButton.Release();
					m_isDown = false;
					m_hasBeenPressed = false;
					m_heldCounter = 0f;
				}
				else if (m_heldCounter > m_holdTime)
				{
					m_heldCounter = 0f;
					m_clickButton.PressUp();
					m_isDown = false;
					m_hasBeenPressed = true;
					WingroveRoot.Instance.PostEventGO(m_audioConfirmEvent, m_audioVoice.GetAudioVoiceTarget());
				}
			}
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	public void Update()
	{
		// Fills down from 1 as the hold progresses; with m_holdTime 2 and 0.5 held, the value is
		// 0.75.
		m_radialSpriteForButtonPress.SetValue(1f - m_heldCounter / m_holdTime);
	}

	public override void OnLeaveInputStack()
	{
		// Cancels a hold in progress so the button is not left pressed once this filter stops
		// getting input.
		if (m_isDown)
		{
			m_clickButton.Release();
			m_isDown = false;
			WingroveRoot.Instance.PostEventGO(m_audioCancelEvent, m_audioVoice.GetAudioVoiceTarget());
			m_hasBeenPressed = false;
		}
	}

	public override void OnEnterInputStack()
	{
	}
}
