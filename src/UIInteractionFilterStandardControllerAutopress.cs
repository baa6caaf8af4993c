/*
 * Moves a controller cursor over the items of a filter mask and activates each item as soon as it
 * becomes hovered, by calling PressDown then PressUp. Left-stick events re-anchor on the mask's
 * default item when the hovered item is disabled, then step hover in the stick direction; other
 * axes and all mouse events pass through. Entering the input stack re-hovers the kept item without
 * pressing it again, or else picks and presses the default. Leaving only unhovers and keeps the
 * item for the next entry. Highlight passes are blocked and otherwise ignored.
 */
using Rewired;
using UnityEngine;

public class UIInteractionFilterStandardControllerAutopress : UIInteractionFilter
{
	[SerializeField]
	private UIInteractionFilterMask m_filterMask;

	private UISelectable m_hoveredItem;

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
			// A disabled hover is replaced by the default, which is pressed on arrival; the old
			// item gets no HoverOff.
			if ((bool)m_hoveredItem && !m_hoveredItem.IsInteractionEnabled())
			{
				FindBestHover();
			}
			Vector2 axisValue = axisInput.m_axisValue;
			// Movement requires nonzero analog and digital values and a repeat-flagged event.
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
		// Falls back to the default when hover is missing or disabled; if the default is missing
		// or disabled too, nothing moves.
		if (!(m_hoveredItem && m_hoveredItem.IsInteractionEnabled()))
		{
			FindBestHover();
		}
		if (!(m_hoveredItem != null) || !m_hoveredItem.IsInteractionEnabled())
		{
			return;
		}
		System.Collections.Generic.List<UISelectable> allSelectable = m_filterMask.GetAllSelectable();
		System.Collections.Generic.List<UISelectable> candidates = new System.Collections.Generic.List<UISelectable>();
		UIInteractionCamera cameraFor = JalreFen.Singleton<UIInteractionStack>.Instance.GetCameraFor(m_hoveredItem);
		foreach (UISelectable item in allSelectable)
		{
			if (JalreFen.Singleton<UIInteractionStack>.Instance.GetCameraFor(item) == cameraFor)
			{
				candidates.Add(item);
			}
		}
		Vector3 posRef = cameraFor.GetCamera().WorldToScreenPoint(m_hoveredItem.transform.position);
		candidates.Remove(m_hoveredItem);
		candidates.Sort((UISelectable a, UISelectable b) => (int)Mathf.Clamp((cameraFor.GetCamera().WorldToScreenPoint(a.transform.position) - posRef).magnitude - (cameraFor.GetCamera().WorldToScreenPoint(b.transform.position) - posRef).magnitude, -1f, 1f));
		// Candidates come nearest-first, and a farther one replaces the pick only by beating its
		// dot by 0.125, with the bar capped at 0.95. For example, a pick at 0.78 then requires
		// above 0.905. A dot above 0.95 ends the scan.
		float threshold = 0.75f;
		UISelectable bestItem = m_hoveredItem;
		foreach (UISelectable candidate in candidates)
		{
			// Flagged items are never reached by the stick.
			if (candidate.ExcludeFromDirectionalSearches())
			{
				continue;
			}
			Vector2 toCandidate = ((Vector2)(cameraFor.GetCamera().WorldToScreenPoint(candidate.transform.position) - posRef)).normalized;
			float dot = Vector2.Dot(toCandidate, normDir);
			if (dot > threshold)
			{
				bestItem = candidate;
				threshold = dot + 0.125f;
				if (threshold > 0.95f && dot <= 0.95f)
				{
					threshold = 0.95f;
				}
				if (dot > 0.95f)
				{
					break;
				}
			}
		}
		// Arriving on a new item presses it immediately, so navigation itself activates items.
		if (bestItem != m_hoveredItem)
		{
			m_hoveredItem.HoverOff();
			m_hoveredItem = bestItem;
			m_hoveredItem.PressDown();
			m_hoveredItem.PressUp();
			m_hoveredItem.HoverOver();
		}
	}

	private void FindBestHover()
	{
		// Replaces hover without calling HoverOff on the old item, then hovers and presses the
		// default.
		m_hoveredItem = m_filterMask.GetDefaultItem();
		if (m_hoveredItem != null)
		{
			m_hoveredItem.HoverOver();
			m_hoveredItem.PressDown();
			m_hoveredItem.PressUp();
		}
	}

	public override void OnLeaveInputStack()
	{
		// The item reference is kept so OnEnterInputStack can re-hover it.
		if ((bool)m_hoveredItem)
		{
			m_hoveredItem.HoverOff();
		}
	}

	public override void OnEnterInputStack()
	{
		if ((bool)m_hoveredItem)
		{
			m_hoveredItem.HoverOver();
		}
		else
		{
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
