/*
 * Drives a charge-style UI button through three phases: fully charged and clickable, running while
 * an action progresses, and recharging while it cannot be used. Callers report progress through
 * SetFullyCharged, SetRunProgress and SetRechargeProgress. Each one resizes and tints the fill,
 * then hands the phase and interaction flag to SetState, which restyles the sprites, text colour
 * and offsets. SetState finishes with SwitchToCancel or SwitchToNormal, which choose the collider
 * that takes input and the hover object to show. In charge-up mode the fill stays full and a
 * separate progress bar shows the run instead.
 */
using System;
using System.Collections.Generic;
using GarvoFen;
using UnityEngine;

public class RechargeButton : UISelectable
{
	/// <summary>
	/// NotSet is the default value of m_currentState, so the first SetState call made from Awake
	/// always counts as a change and forces a full restyle.
	/// </summary>
	public enum State
	{
		NotSet,
		FullyCharged,
		Running,
		Recharging
	}

	[SerializeField]
	private tk2dBaseSprite m_backgroundSprite;

	[SerializeField]
	private tk2dBaseSprite m_cancelBackgroundSprite;

	[SerializeField]
	private tk2dBaseSprite m_cancelIconSprite;

	[SerializeField]
	private tk2dSlicedSprite m_fillSprite;

	[SerializeField]
	private bool m_useActiveHighlight;

	[SerializeField]
	private GameObject m_ActiveHighlight;

	[SerializeField]
	private TextSetter m_textSetter;

	[SerializeField]
	private Transform m_textSetterBumpNode;

	[SerializeField]
	private Transform m_cancelTextSetterBumpNode;

	[SerializeField]
	[NamedText]
	private string m_defaultNamedText;

	[SerializeField]
	private bool m_setDefaultNamedText;

	[SerializeField]
	private string m_spriteStandard;

	[SerializeField]
	private string m_spriteDown;

	[SerializeField]
	private string m_spriteDisabled;

	[SerializeField]
	private Vector3 m_textDownOffset;

	[SerializeField]
	private Vector3 m_textDownOffsetDisabled;

	[SerializeField]
	private Vector2 m_size;

	[SerializeField]
	private Vector2 m_textSizePaddingTotal;

	[SerializeField]
	private Vector2 m_hoverSizePaddingTotal;

	[SerializeField]
	private Vector2 m_fillSizePaddingTotal;

	[SerializeField]
	private Vector3 m_fillDefaultOffset;

	[SerializeField]
	private string m_audioEventOnDownPress;

	[SerializeField]
	private string m_audioEventOnSuccessfulClick;

	[SerializeField]
	private GameObject m_hoverHierarchy;

	[SerializeField]
	private GameObject m_lockedHover;

	[SerializeField]
	private Color m_fillTintStart;

	[SerializeField]
	private Color m_fillTintEnd;

	[SerializeField]
	private AnimationCurve m_fillTintRamp;

	[SerializeField]
	private bool m_cancellable;

	[SerializeField]
	private Collider m_mainCollider;

	[SerializeField]
	private Collider m_cancelCollider;

	[SerializeField]
	private GameObject m_cancelHover;

	[SerializeField]
	private string m_cancelSpriteStandard;

	[SerializeField]
	private string m_cancelSpriteDown;

	[SerializeField]
	private string m_cancelSpriteDisabled;

	[SerializeField]
	private Color m_textColorStandard = Color.white;

	[SerializeField]
	private Color m_textColorDown = Color.white;

	[SerializeField]
	private Color m_textColorDisabled = Color.white;

	[SerializeField]
	private bool m_isChargeUp;

	[SerializeField]
	private tk2dBaseSprite[] m_additionalTintSprites;

	[SerializeField]
	private IProgressBar m_chargeUpBar;

	/// <summary>
	/// Set only when Awake subscribes to language changes, so OnDestroy unsubscribes only in that
	/// case.
	/// </summary>
	private bool m_isRegisteredForUpdate;

	private State m_currentState;

	/// <summary>
	/// Tracks pointer hover so the Switch methods can swap the visible hover objects while the
	/// pointer is already over the button.
	/// </summary>
	private bool m_isHovered;

	/// <summary>
	/// The hover object that HoverOver and HoverOff toggle: the cancel hover while a cancellable
	/// button runs, otherwise the main hover hierarchy.
	/// </summary>
	private GameObject m_currentHover;

	/// <summary>
	/// The enabled flag that SetState() last applied, compared by the two-argument SetState to
	/// detect a stale display.
	/// </summary>
	private bool m_isDisplayingEnabled;

	private void Awake()
	{
		if (m_setDefaultNamedText)
		{
			m_textSetter.SetTextFromLanguageString(m_defaultNamedText);
			JalreFen.Singleton<LanguageCatalogue>.Instance.OnLanguageChanged += RefreshDefaultText;
			m_isRegisteredForUpdate = true;
		}
		m_currentHover = m_hoverHierarchy;
		SetFullyCharged(interactionEnabled: true);
	}

	private void SetState(State state, bool interactionEnabled)
	{
		// Restyles only when something differs. Repeated SetRechargeProgress calls that pass the
		// same state and flag only resize the fill and skip the sprite swaps.
		if (interactionEnabled != m_isDisplayingEnabled || interactionEnabled != IsInteractionEnabled() || state != m_currentState)
		{
			m_currentState = state;
			// Changed only when it differs, so an unchanged flag does not call
			// SetInteractionEnabled again.
			if (interactionEnabled != IsInteractionEnabled())
			{
				SetInteractionEnabled(interactionEnabled);
			}
			SetState();
		}
	}

	/// <summary>
	/// The main collider is always turned off, so a button that is not cancellable has no active
	/// collider while it runs. If it is hovered, it keeps showing the main hover instead.
	/// </summary>
	public void SwitchToCancel()
	{
		if (m_cancellable)
		{
			m_currentHover = m_cancelHover;
		}
		if (m_isHovered)
		{
			if (m_cancellable)
			{
				m_cancelHover.SetActive(value: true);
				m_hoverHierarchy.SetActive(value: false);
				m_lockedHover.SetActive(value: false);
			}
			else
			{
				m_hoverHierarchy.SetActive(value: true);
				m_lockedHover.SetActive(value: true);
			}
		}
		m_mainCollider.enabled = false;
		if (m_cancellable)
		{
			m_cancelCollider.enabled = true;
		}
	}

	public void SwitchToNormal()
	{
		m_currentHover = m_hoverHierarchy;
		if (m_isHovered)
		{
			if (m_cancellable)
			{
				m_cancelHover.SetActive(value: false);
			}
			m_hoverHierarchy.SetActive(value: true);
			m_lockedHover.SetActive(value: true);
		}
		m_mainCollider.enabled = true;
		if (m_cancellable)
		{
			m_cancelCollider.enabled = false;
		}
	}

	/// <summary>
	/// Resets the charge-up bar to 0 because a full charge means no run is in progress.
	/// </summary>
	public void SetFullyCharged(bool interactionEnabled)
	{
		SetFillSpriteSize(1f);
		if (m_isChargeUp)
		{
			m_chargeUpBar.SetValue(0f);
		}
		SetState(State.FullyCharged, interactionEnabled);
		SetInteractionEnabled(interactionEnabled);
	}

	public void SetRunProgress(float progress, bool canCancel)
	{
		float clampedProgress = Mathf.Clamp01(progress);
		if (m_isChargeUp)
		{
			SetFillSpriteSize(1f);
			// The fill stays full and the bar counts down. For example, progress 0.25 gives a bar
			// value of 0.75.
			m_chargeUpBar.SetValue(1f - progress);
		}
		else
		{
			SetFillSpriteSize(clampedProgress);
		}
		// Running accepts input only when the button is configured as cancellable and the caller
		// allows cancelling. Otherwise it is shown disabled.
		if (m_cancellable && canCancel)
		{
			SetState(State.Running, interactionEnabled: true);
		}
		else
		{
			SetState(State.Running, interactionEnabled: false);
		}
	}

	public void SetRechargeProgress(float progress)
	{
		float percent = Mathf.Clamp01(progress);
		// Recharging never shows run progress on the charge-up bar.
		if (m_isChargeUp)
		{
			m_chargeUpBar.SetValue(0f);
		}
		SetFillSpriteSize(percent);
		SetState(State.Recharging, interactionEnabled: false);
	}

	public void SetText(ProcessedLanguageData.ProcessedString text)
	{
		m_textSetter.SetText(text);
	}

	public override void PressDown()
	{
		// While fully charged, a press styles the main button. In other states input reaches the
		// cancel collider, so only the cancel visuals are pressed.
		if (m_currentState == State.FullyCharged)
		{
			m_textSetter.SetColor(m_textColorDown);
			m_backgroundSprite.SetSprite(m_spriteDown);
			m_textSetterBumpNode.transform.localPosition = m_textDownOffset;
		}
		else if (m_cancellable)
		{
			m_cancelBackgroundSprite.SetSprite(m_cancelSpriteDown);
			m_cancelTextSetterBumpNode.transform.localPosition = m_textDownOffset;
		}
	}

	public override void PressUp()
	{
		// Only triggers the click. Release restores the pressed visuals.
		DoOnClick();
	}

	public override void Release()
	{
		if (m_currentState == State.FullyCharged)
		{
			m_textSetter.SetColor(m_textColorStandard);
			m_backgroundSprite.SetSprite(m_spriteStandard);
			// Undoes the text bump that PressDown applied.
			m_textSetterBumpNode.transform.localPosition = Vector3.zero;
			if (m_useActiveHighlight)
			{
				m_ActiveHighlight.SetActive(value: false);
			}
		}
		else if (m_cancellable)
		{
			m_cancelBackgroundSprite.SetSprite(m_cancelSpriteStandard);
			m_cancelTextSetterBumpNode.transform.localPosition = Vector3.zero;
		}
	}

	public override void HoverOver()
	{
		m_isHovered = true;
		base.HoverOver();
		// Shows whichever hover object the last Switch call selected.
		m_currentHover.SetActive(value: true);
		m_lockedHover.SetActive(value: true);
	}

	public override void HoverOff()
	{
		m_isHovered = false;
		base.HoverOff();
		m_currentHover.SetActive(value: false);
		m_lockedHover.SetActive(value: false);
	}

	private void OnDestroy()
	{
		if (m_isRegisteredForUpdate)
		{
			JalreFen.Singleton<LanguageCatalogue>.Instance.OnLanguageChanged -= RefreshDefaultText;
		}
	}

	private void RefreshDefaultText()
	{
		if (m_setDefaultNamedText)
		{
			m_textSetter.SetTextFromLanguageString(m_defaultNamedText);
		}
	}

	/// <summary>
	/// Restyles for the new enabled flag while keeping the current phase.
	/// </summary>
	public override void OnInteractionEnabledChange(bool enabledChange)
	{
		SetState();
	}

	/// <summary>
	/// Applies the visuals for m_currentState and the current enabled flag. NotSet matches no
	/// branch, so only m_isDisplayingEnabled changes.
	/// </summary>
	private void SetState()
	{
		bool isEnabled = IsInteractionEnabled();
		m_isDisplayingEnabled = isEnabled;
		if (m_currentState == State.FullyCharged)
		{
			if (isEnabled)
			{
				m_textSetter.SetColor(m_textColorStandard);
				tk2dBaseSprite[] additionalTintSprites = m_additionalTintSprites;
				for (int i = 0; i < additionalTintSprites.Length; i++)
				{
					additionalTintSprites[i].color = m_textColorStandard;
				}
				m_fillSprite.gameObject.SetActive(value: true);
				m_backgroundSprite.SetSprite(m_spriteStandard);
				m_textSetterBumpNode.transform.localPosition = Vector3.zero;
				if (m_useActiveHighlight)
				{
					m_ActiveHighlight.SetActive(value: false);
				}
			}
			else
			{
				m_textSetter.SetColor(m_textColorDisabled);
				tk2dBaseSprite[] additionalTintSprites = m_additionalTintSprites;
				for (int i = 0; i < additionalTintSprites.Length; i++)
				{
					additionalTintSprites[i].color = m_textColorDisabled;
				}
				// A disabled fully charged button hides its fill entirely.
				m_fillSprite.gameObject.SetActive(value: false);
				m_backgroundSprite.SetSprite(m_spriteDisabled);
				m_textSetterBumpNode.transform.localPosition = m_textDownOffsetDisabled;
				if (m_useActiveHighlight)
				{
					m_ActiveHighlight.SetActive(value: false);
				}
			}
			// The cancel control is shown disabled in this phase because it takes input only while
			// running.
			if (m_cancellable)
			{
				m_cancelBackgroundSprite.SetSprite(m_cancelSpriteDisabled);
				m_cancelTextSetterBumpNode.transform.localPosition = m_textDownOffsetDisabled;
				m_cancelIconSprite.color = m_textColorDisabled;
			}
			// Returns input and hover to the main button.
			SwitchToNormal();
		}
		else if (m_currentState == State.Running)
		{
			m_textSetter.SetColor(m_textColorStandard);
			tk2dBaseSprite[] additionalTintSprites = m_additionalTintSprites;
			for (int i = 0; i < additionalTintSprites.Length; i++)
			{
				additionalTintSprites[i].color = m_textColorStandard;
			}
			m_fillSprite.gameObject.SetActive(value: true);
			// Running keeps the main button drawn pressed for its whole duration.
			m_backgroundSprite.SetSprite(m_spriteDown);
			m_textSetterBumpNode.transform.localPosition = m_textDownOffset;
			if (m_useActiveHighlight)
			{
				m_ActiveHighlight.SetActive(value: true);
			}
			if (isEnabled)
			{
				if (m_cancellable)
				{
					m_cancelBackgroundSprite.SetSprite(m_cancelSpriteStandard);
					m_cancelTextSetterBumpNode.transform.localPosition = Vector3.zero;
					m_cancelIconSprite.color = m_textColorStandard;
				}
			}
			else if (m_cancellable)
			{
				m_cancelBackgroundSprite.SetSprite(m_cancelSpriteDisabled);
				m_cancelTextSetterBumpNode.transform.localPosition = m_textDownOffsetDisabled;
				m_cancelIconSprite.color = m_textColorDisabled;
			}
			// Moves input to the cancel collider when the button is cancellable.
			SwitchToCancel();
		}
		else if (m_currentState == State.Recharging)
		{
			if (m_cancellable)
			{
				m_cancelBackgroundSprite.SetSprite(m_cancelSpriteDisabled);
				m_cancelTextSetterBumpNode.transform.localPosition = m_textDownOffsetDisabled;
				m_cancelIconSprite.color = m_textColorDisabled;
			}
			m_textSetter.SetColor(m_textColorDisabled);
			tk2dBaseSprite[] additionalTintSprites = m_additionalTintSprites;
			for (int i = 0; i < additionalTintSprites.Length; i++)
			{
				additionalTintSprites[i].color = m_textColorDisabled;
			}
			m_fillSprite.gameObject.SetActive(value: true);
			m_backgroundSprite.SetSprite(m_spriteDisabled);
			// Uses the pressed text offset with the disabled background, unlike the disabled
			// offset of a disabled fully charged button.
			m_textSetterBumpNode.transform.localPosition = m_textDownOffset;
			if (m_useActiveHighlight)
			{
				m_ActiveHighlight.SetActive(value: false);
			}
			SwitchToNormal();
		}
	}

	public List<UnityEngine.Object> UpdateSize()
	{
		return new List<UnityEngine.Object>();
	}

	/// <summary>
	/// Scales only the width by percent within the padded size and keeps the height fixed. For
	/// example, m_size (200,40), padding (20,8) and percent 0.5 give (90,32). The tint blends from
	/// start to end colour by the ramp curve's value at percent.
	/// </summary>
	private void SetFillSpriteSize(float percent)
	{
		m_fillSprite.dimensions = new Vector2(percent * (m_size.x - m_fillSizePaddingTotal.x), m_size.y - m_fillSizePaddingTotal.y);
		m_fillSprite.color = Color.Lerp(m_fillTintStart, m_fillTintEnd, m_fillTintRamp.Evaluate(percent));
	}
}
