/*
 * Drives controller navigation and Confirm presses over UI items chosen by a filter mask, tracking
 * one hovered item and one held-down item. SendHighlightPass and SendHighlightBlock toggle
 * m_currentHighlightPass. While it is false, Confirm and left-stick events are blocked without
 * touching hover. Each left-stick event first repairs state: it releases a held item that became
 * disabled, drops a hover that no longer matches the mask, and falls back to the mask's default
 * item. It then steps hover in the stick direction. Blocking the highlight parks the hovered item
 * so the next pass can restore it, and hover may rest on items whose interaction is disabled.
 */
using Rewired;
using UnityEngine;

public class UIInteractionFilterStandardControllerAllowHoverDisabled : UIInteractionFilter
{
	[SerializeField]
	private UIInteractionFilterMask m_filterMask;

	/// <summary>
	/// Item that got PressDown and still awaits a Confirm release; while it is set, the stick does
	/// not move hover.
	/// </summary>
	private UISelectable m_downItem;

	private UISelectable m_hoveredItem;

	/// <summary>
	/// Hover parked by SendHighlightBlock; the next SendHighlightPass restores it if it still
	/// matches the mask and clears it either way.
	/// </summary>
	private UISelectable m_lastInteractedItem;

	/// <summary>
	/// Set by SendHighlightPass, cleared by SendHighlightBlock and OnLeaveInputStack; gates Confirm
	/// and left-stick handling.
	/// </summary>
	private bool m_currentHighlightPass;

	public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
	{
		switch (buttonEvent.m_buttonPressed)
		{
		case UIInteractionStack.PressedButton.ConfirmButton:
			// Without a highlight pass, Confirm still returns BlockEventFinishFrame but changes no
			// item state.
			if (!m_currentHighlightPass)
			{
				return UIInteractionStack.EventResponse.BlockEventFinishFrame;
			}
			// On press, hover is switched off before PressDown and the item is remembered, so the
			// release goes to the same item even if hover would change.
			if (m_hoveredItem != null && m_hoveredItem.IsInteractionEnabled() && buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
			{
				m_hoveredItem.HoverOff();
				m_hoveredItem.PressDown();
				m_downItem = m_hoveredItem;
			}
			// PressUp fires only on the item that received the press, and hover is then restored
			// on it. If that item became disabled meanwhile, m_downItem stays set until the next
			// left-stick event releases it.
			if (m_downItem != null && m_downItem.IsInteractionEnabled() && buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
			{
				m_hoveredItem = m_downItem;
				m_downItem.PressUp();
				if (m_hoveredItem != null)
				{
					m_hoveredItem.HoverOver();
				}
				m_downItem = null;
			}
			return UIInteractionStack.EventResponse.BlockEventFinishFrame;
		// Back is blocked and does nothing.
		case UIInteractionStack.PressedButton.BackButton:
			return UIInteractionStack.EventResponse.BlockEventFinishFrame;
		default:
			return UIInteractionStack.EventResponse.PassEventThrough;
		}
	}

	public override UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
	{
		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	public override UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
	{
		switch (axisInput.m_axis)
		{
		case UIInteractionStack.StandardAxis.LeftStick:
		{
			// With no highlight pass, stick input is blocked and hover stays as it is.
			if (!m_currentHighlightPass)
			{
				return UIInteractionStack.EventResponse.BlockEventPass;
			}
			// A held item that became disabled gets Release instead of PressUp and becomes the
			// hover again, which unlocks stick navigation below.
			if (m_downItem != null && !m_downItem.IsInteractionEnabled())
			{
				m_hoveredItem = m_downItem;
				m_downItem.Release();
				m_hoveredItem.HoverOver();
				m_downItem = null;
			}
			// A hover that has left the mask is dropped so the default can be chosen next.
			if (m_hoveredItem != null && !m_filterMask.MatchesFilter(m_hoveredItem))
			{
				m_hoveredItem.HoverOff();
				m_hoveredItem = null;
			}
			if (m_downItem == null && m_hoveredItem == null)
			{
				FindBestHover();
			}
			if (m_downItem == null)
			{
				Vector2 axisValue = axisInput.m_axisValue;
				// Hover moves only when both the analog and digital values are nonzero and the
				// event is flagged as a repeat; the analog value gives the direction.
				if (!(axisValue.magnitude <= 0f) && !(axisInput.m_axisValueDigital.magnitude <= 0f))
				{
					Vector2 normDir = axisValue.normalized;
					if (axisInput.m_axisValueRepeat)
					{
						FindInDirection(normDir);
					}
				}
			}
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		default:
			return UIInteractionStack.EventResponse.PassEventThrough;
		}
	}

	private void FindInDirection(Vector2 normDir)
	{
		// Needs a starting hover; if the mask has no default item, nothing moves.
		if (m_hoveredItem == null)
		{
			FindBestHover();
		}
		if (!(m_hoveredItem != null))
		{
			return;
		}
		System.Collections.Generic.List<UISelectable> allSelectable = m_filterMask.GetAllSelectable();
		System.Collections.Generic.List<UISelectable> candidates = new System.Collections.Generic.List<UISelectable>();
		UIInteractionCamera cameraFor = JalreFen.Singleton<UIInteractionStack>.Instance.GetCameraFor(m_hoveredItem);
		foreach (UISelectable selectable in allSelectable)
		{
			// Only items seen through the same interaction camera are compared, because their
			// screen positions are computed with that one camera.
			if (JalreFen.Singleton<UIInteractionStack>.Instance.GetCameraFor(selectable) == cameraFor)
			{
				candidates.Add(selectable);
			}
		}
		Vector3 posRef = cameraFor.GetCamera().WorldToScreenPoint(m_hoveredItem.transform.position);
		candidates.Remove(m_hoveredItem);
		// Sorts nearest-first by screen distance. The difference is clamped to -1..1 and truncated
		// to int, so distances that differ by less than one screen unit compare equal.
		candidates.Sort((UISelectable a, UISelectable b) => (int)Mathf.Clamp((cameraFor.GetCamera().WorldToScreenPoint(a.transform.position) - posRef).magnitude - (cameraFor.GetCamera().WorldToScreenPoint(b.transform.position) - posRef).magnitude, -1f, 1f));
		// A candidate wins if its dot beats the bar, which then rises by 0.125 and is capped at
		// 0.95. For example, a pick at dot 0.78 sets the bar to 0.905, so a farther item needs
		// 0.91 to replace it. Any dot above 0.95 stops the scan at once.
		float minDot = 0.75f;
		UISelectable bestItem = m_hoveredItem;
		foreach (UISelectable candidate in candidates)
		{
			Vector2 direction = ((Vector2)(cameraFor.GetCamera().WorldToScreenPoint(candidate.transform.position) - posRef)).normalized;
			float dot = Vector2.Dot(direction, normDir);
			if (dot > minDot)
			{
				bestItem = candidate;
				minDot = dot + 0.125f;
				if (minDot > 0.95f && dot <= 0.95f)
				{
					minDot = 0.95f;
				}
				if (dot > 0.95f)
				{
					break;
				}
			}
		}
		// When no candidate clears 0.75, hover stays on the current item.
		if (bestItem != m_hoveredItem)
		{
			m_hoveredItem.HoverOff();
			m_hoveredItem = bestItem;
			m_hoveredItem.HoverOver();
		}
	}

	private void FindBestHover()
	{
		// Overwrites hover with the mask's default without calling HoverOff on the previous value;
		// the result is null when the mask has no default.
		m_hoveredItem = m_filterMask.GetDefaultItem();
		if (m_hoveredItem != null)
		{
			m_hoveredItem.HoverOver();
		}
	}

	public override void OnLeaveInputStack()
	{
		m_currentHighlightPass = false;
		// The bool cast uses Unity's object check, so a destroyed item counts as absent. Unlike
		// SendHighlightBlock, nothing is parked for later restoring.
		if ((bool)m_downItem)
		{
			m_downItem.Release();
			m_downItem = null;
		}
		if ((bool)m_hoveredItem)
		{
			m_hoveredItem.HoverOff();
			m_hoveredItem = null;
		}
	}

	public override UIInteractionStack.EventResponse SendHighlightPass()
	{
		if (!m_currentHighlightPass)
		{
			m_currentHighlightPass = true;
			if (m_lastInteractedItem != null)
			{
				if (m_filterMask.MatchesFilter(m_lastInteractedItem))
				{
					if (m_hoveredItem != null)
					{
						m_hoveredItem.HoverOff();
					}
					m_lastInteractedItem.HoverOver();
					m_hoveredItem = m_lastInteractedItem;
				}
				m_lastInteractedItem = null;
			}
			else
			{
				FindBestHover();
			}
		}
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	public override void SendHighlightBlock()
	{
		if (m_currentHighlightPass)
		{
			m_currentHighlightPass = false;
			if (m_downItem != null)
			{
				m_downItem.Release();
				m_downItem = null;
			}
			if (m_hoveredItem != null)
			{
				m_hoveredItem.HoverOff();
				// An item that is already parked is kept in preference to the current hover.
				if (m_lastInteractedItem == null)
				{
					m_lastInteractedItem = m_hoveredItem;
				}
				m_hoveredItem = null;
			}
		}
	}

	private void Update()
	{
		// Gives the hovered item a Hovering call each time Update runs.
		if (m_hoveredItem != null)
		{
			m_hoveredItem.Hovering();
		}
	}
}
