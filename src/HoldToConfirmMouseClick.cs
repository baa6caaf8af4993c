/*
 * Gives a selectable hold-to-confirm behaviour with the left mouse button, using the same counter,
 * audio and radial sprite as the pad version. Unlike that version, it checks no interaction state
 * and blocks every mouse event.
 */
using UnityEngine;
using WingroveAudio;

public class HoldToConfirmMouseClick : UIInteractionFilter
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

	private bool m_hasBeenPressed;

	/// <summary>
	/// The left button's state drives everything; the other mouse data in the event is not read.
	/// </summary>
	public override UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
	{
		if (m_cachedProgressParameter == null)
		{
			m_cachedProgressParameter = WingroveRoot.Instance.GetVoiceParameter(m_audioProgressParameter.m_parameterLookupName);
		}
		// An early release cancels the hold; after a confirm, only the state is reset.
		if (statusEvent.m_leftMouseButton == UIInteractionStack.MouseButtonType.ReleasedThisFrame)
		{
			if (m_isDown)
			{
				WingroveRoot.Instance.PostEventGO(m_audioCancelEvent, m_audioVoice.GetAudioVoiceTarget());
				m_clickButton.Release();
			}
			m_isDown = false;
			m_hasBeenPressed = false;
			m_heldCounter = 0f;
		}
		else if (statusEvent.m_leftMouseButton == UIInteractionStack.MouseButtonType.PressedDownThisFrame)
		{
			// A press always starts a hold, even if the selectable is not interactive.
			m_isDown = true;
			m_hasBeenPressed = false;
			m_heldCounter = 0f;
			m_clickButton.PressDown();
			WingroveRoot.Instance.SetParameterForGameObject(m_cachedProgressParameter, m_audioVoice.GetAudioVoiceTarget(), 0f);
			WingroveRoot.Instance.PostEventGO(m_audioStartEvent, m_audioVoice.GetAudioVoiceTarget());
		}
		else if (statusEvent.m_leftMouseButton == UIInteractionStack.MouseButtonType.Held && !m_hasBeenPressed && m_isDown)
		{
			// Real time is used so a slowed or paused game does not slow the hold.
			float realDeltaTime = ((!(Time.timeScale == 0f)) ? (Time.deltaTime / Time.timeScale) : Time.unscaledDeltaTime);
			m_heldCounter += realDeltaTime;
			WingroveRoot.Instance.SetParameterForGameObject(m_cachedProgressParameter, m_audioVoice.GetAudioVoiceTarget(), Mathf.Clamp01(m_heldCounter / m_holdTime));
			// Reaching the hold time confirms once; m_hasBeenPressed blocks repeats until release.
			if (m_heldCounter > m_holdTime)
			{
				m_heldCounter = 0f;
				m_clickButton.PressUp();
				m_isDown = false;
				m_hasBeenPressed = true;
				WingroveRoot.Instance.PostEventGO(m_audioConfirmEvent, m_audioVoice.GetAudioVoiceTarget());
			}
		}
		// Blocked in every case, so no mouse event reaches lower filters while this one is on the
		// stack.
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	public void Update()
	{
		// With m_holdTime 1 and 0.25 held, the sprite shows 0.75.
		m_radialSpriteForButtonPress.SetValue(1f - m_heldCounter / m_holdTime);
	}

	public override void OnLeaveInputStack()
	{
		// Leaving mid-hold releases the selectable and plays the cancel sound.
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
