/*
 * Navigates two filter-mask groups of UI items with the left stick and tracks which group is
 * current. In group A, moving hover always activates the new item with PressDown and PressUp. In
 * group B it does so only after SetAutoPressFilterB(true); otherwise Confirm press and release
 * activate the hovered B item. When the stick finds no other item in the current group and points
 * along the configured vector toward the other group, hover jumps to that group's default item.
 * m_currentFilterMask stays null until OnEnterInputStack runs with nothing hovered and selects
 * group A, and both searches read it.
 */
using Rewired;
using UnityEngine;

public class UIInteractionFilterStandardControllerAutopressDualFilter : UIInteractionFilter
{
	[SerializeField]
	private UIInteractionFilterMask m_filterMaskA;

	[SerializeField]
	private UIInteractionFilterMask m_filterMaskB;

	/// <summary>
	/// Direction from group B toward group A. It is dotted with the normalized stick direction
	/// without being normalized itself, so its length scales the 0.75 test. For a unit vector, the
	/// stick must lie within about 41 degrees of it.
	/// </summary>
	[SerializeField]
	private Vector2 m_toFilterMaskA;

	/// <summary>
	/// Direction from group A toward group B, tested the same way as m_toFilterMaskA.
	/// </summary>
	[SerializeField]
	private Vector2 m_toFilterMaskB;

	private UISelectable m_hoveredItem;

	/// <summary>
	/// Item pressed by Confirm in manual group B, awaiting release.
	/// </summary>
	private UISelectable m_downItem;

	private UIInteractionFilterMask m_currentFilterMask;

	/// <summary>
	/// When false, group B items are activated only by Confirm, not on arrival.
	/// </summary>
	private bool m_autoPressFilterB;

	public void SetAutoPressFilterB(bool autoPress)
	{
		m_autoPressFilterB = autoPress;
		// Clearing the held item means a later Confirm release is ignored after the mode changes.
		m_downItem = null;
	}

	public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
	{
		// Buttons are handled only in manual group B; in every other state all buttons pass
		// through.
		if (m_currentFilterMask == m_filterMaskB && !m_autoPressFilterB)
		{
			switch (buttonEvent.m_buttonPressed)
			{
			case UIInteractionStack.PressedButton.ConfirmButton:
				if (m_hoveredItem != null && m_hoveredItem.IsInteractionEnabled() && buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
				{
					m_hoveredItem.HoverOff();
					m_hoveredItem.PressDown();
					m_downItem = m_hoveredItem;
				}
				// On release, hover returns to the pressed item before PressUp. A disabled held
				// item is left set until navigation releases it.
				if (m_downItem != null && m_downItem.IsInteractionEnabled() && buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
				{
					m_hoveredItem = m_downItem;
					if (m_hoveredItem != null)
					{
						m_hoveredItem.HoverOver();
					}
					m_downItem.PressUp();
					m_downItem = null;
				}
				return UIInteractionStack.EventResponse.BlockEventFinishFrame;
			default:
				return UIInteractionStack.EventResponse.PassEventThrough;
			}
		}
		return UIInteractionStack.EventResponse.PassEventThrough;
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
			// A disabled hover falls back to the current group's default, which is pressed on
			// arrival when the group autopresses.
			if ((bool)m_hoveredItem && !m_hoveredItem.IsInteractionEnabled())
			{
				FindBestHover();
			}
			Vector2 axisValue = axisInput.m_axisValue;
			if (!(axisValue.magnitude <= 0f) && !(axisInput.m_axisValueDigital.magnitude <= 0f))
			{
				Vector2 normDir = axisValue.normalized;
				if (axisInput.m_axisValueRepeat)
				{
					FindInDirection(normDir);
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
		if (!(m_hoveredItem && m_hoveredItem.IsInteractionEnabled()))
		{
			FindBestHover();
		}
		if (!(m_hoveredItem != null) || !m_hoveredItem.IsInteractionEnabled())
		{
			return;
		}
		// Searches only the current group; crossing to the other group happens below, and only
		// when nothing here qualifies.
		System.Collections.Generic.List<UISelectable> allSelectable = m_currentFilterMask.GetAllSelectable();
		System.Collections.Generic.List<UISelectable> candidates = new System.Collections.Generic.List<UISelectable>();
		UIInteractionCamera cameraFor = JalreFen.Singleton<UIInteractionStack>.Instance.GetCameraFor(m_hoveredItem);
		foreach (UISelectable selectable in allSelectable)
		{
			if (JalreFen.Singleton<UIInteractionStack>.Instance.GetCameraFor(selectable) == cameraFor)
			{
				candidates.Add(selectable);
			}
		}
		Vector3 posRef = cameraFor.GetCamera().WorldToScreenPoint(m_hoveredItem.transform.position);
		candidates.Remove(m_hoveredItem);
		candidates.Sort((UISelectable a, UISelectable b) => (int)Mathf.Clamp((cameraFor.GetCamera().WorldToScreenPoint(a.transform.position) - posRef).magnitude - (cameraFor.GetCamera().WorldToScreenPoint(b.transform.position) - posRef).magnitude, -1f, 1f));
		// Nearest-first scan: the bar starts at 0.75, rises to each winner's dot plus 0.125 and is
		// capped at 0.95; a dot above 0.95 stops the scan.
		float requiredDot = 0.75f;
		UISelectable bestItem = m_hoveredItem;
		foreach (UISelectable candidate in candidates)
		{
			if (candidate.ExcludeFromDirectionalSearches())
			{
				continue;
			}
			Vector2 toCandidate = ((Vector2)(cameraFor.GetCamera().WorldToScreenPoint(candidate.transform.position) - posRef)).normalized;
			float dot = Vector2.Dot(toCandidate, normDir);
			if (dot > requiredDot)
			{
				bestItem = candidate;
				requiredDot = dot + 0.125f;
				if (requiredDot > 0.95f && dot <= 0.95f)
				{
					requiredDot = 0.95f;
				}
				if (dot > 0.95f)
				{
					break;
				}
			}
		}
		if (bestItem != m_hoveredItem)
		{
			// A held item is released before hover moves so that no press stays pending on an item
			// that is no longer hovered.
			if (m_downItem != null)
			{
				m_downItem.Release();
				m_downItem = null;
			}
			m_hoveredItem.HoverOff();
			m_hoveredItem = bestItem;
			// Autopress applies to group A always and to group B only when enabled.
			if (m_autoPressFilterB || m_currentFilterMask == m_filterMaskA)
			{
				m_hoveredItem.PressDown();
				m_hoveredItem.PressUp();
			}
			m_hoveredItem.HoverOver();
		}
		else
		{
			// Nothing closer qualified, so the code tests whether the stick points toward the
			// other group. If that group has no default item, hover stays where it is.
			if (m_currentFilterMask == m_filterMaskA && Vector2.Dot(normDir, m_toFilterMaskB) > 0.75f)
			{
				UISelectable defaultItem = m_filterMaskB.GetDefaultItem();
				if (defaultItem != null)
				{
					if (m_downItem != null)
					{
						m_downItem.Release();
						m_downItem = null;
					}
					m_currentFilterMask = m_filterMaskB;
					m_hoveredItem.HoverOff();
					m_hoveredItem = defaultItem;
					if (m_autoPressFilterB)
					{
						m_hoveredItem.PressDown();
						m_hoveredItem.PressUp();
					}
					m_hoveredItem.HoverOver();
					return;
				}
			}
			else if (m_currentFilterMask == m_filterMaskB && Vector2.Dot(normDir, m_toFilterMaskA) > 0.75f)
			{
				UISelectable defaultItem = m_filterMaskA.GetDefaultItem();
				if (defaultItem != null)
				{
					if (m_downItem != null)
					{
						m_downItem.Release();
						m_downItem = null;
					}
					m_currentFilterMask = m_filterMaskA;
					m_hoveredItem.HoverOff();
					m_hoveredItem = defaultItem;
					// Entering group A always presses its default, whatever the B setting.
					m_hoveredItem.PressDown();
					m_hoveredItem.PressUp();
					m_hoveredItem.HoverOver();
				}
			}
		}
	}

	public void FindBestHover()
	{
		// Reads the current group, so it needs m_currentFilterMask set. The old hover gets no
		// HoverOff.
		m_hoveredItem = m_currentFilterMask.GetDefaultItem();
		if (m_hoveredItem != null)
		{
			if (m_autoPressFilterB || m_currentFilterMask == m_filterMaskA)
			{
				m_hoveredItem.PressDown();
				m_hoveredItem.PressUp();
			}
			m_hoveredItem.HoverOver();
		}
	}

	public override void OnLeaveInputStack()
	{
		// Hover is kept so OnEnterInputStack can restore it in the same group.
		if ((bool)m_hoveredItem)
		{
			m_hoveredItem.HoverOff();
		}
		if (m_downItem != null)
		{
			m_downItem.Release();
			m_downItem = null;
		}
	}

	public override void OnEnterInputStack()
	{
		if ((bool)m_hoveredItem)
		{
			// Re-entering presses the kept item again when its group autopresses.
			if (m_autoPressFilterB || m_currentFilterMask == m_filterMaskA)
			{
				m_hoveredItem.PressDown();
				m_hoveredItem.PressUp();
			}
			m_hoveredItem.HoverOver();
		}
		else
		{
			// With nothing hovered, navigation always restarts in group A.
			m_currentFilterMask = m_filterMaskA;
			FindBestHover();
		}
	}

	public override UIInteractionStack.EventResponse SendHighlightPass()
	{
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	public override void SendHighlightBlock()
	{
	}
}
