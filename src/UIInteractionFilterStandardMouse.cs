/*
 * Turns mouse status into hover, press, drag and release calls on the filter mask's selectable
 * under the pointer. Each event updates two slots, the hovered item and the pressed item,
 * according to the left button's state this frame. Buttons and axes pass through untouched, and
 * two options decide whether mouse events reach lower filters. When a higher filter claims the
 * mouse, or this filter leaves the stack, both slots are released.
 */
using UnityEngine;

public class UIInteractionFilterStandardMouse : UIInteractionFilter
{
	/// <summary>
	/// When set, mouse events are always claimed; otherwise m_blockMouseActionsOnlyOnPointing
	/// claims them only while the pointer is over a selectable.
	/// </summary>
	[SerializeField]
	private bool m_blockMouseActionsAlways;
	[SerializeField]
	private bool m_blockMouseActionsOnlyOnPointing;

	[SerializeField]
	private UIInteractionFilterMask m_filterMask;

	private UISelectable m_currentlyDownSelectable;
	private UISelectable m_currentlyHoveredSelectable;

	private UIInteractionFilterMask.PointInteraction m_currentlyDownInteractionInfo;

	public override UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
	{
		// pi is null when nothing in the mask is under the pointer, which leaves newSelectable
		// null.
		var pi = m_filterMask.GetPointInteraction(statusEvent.m_screenPosition);
		var newSelectable = pi!=null? pi.m_selectable : null;

		bool shouldAffectHover = false;
		bool shouldAffectDrag = false;

		// The left button state decides which slot updates: Held touches only drag, NotPressed
		// touches hover and drag, PressedDownThisFrame touches only hover, and ReleasedThisFrame
		// touches neither.
		switch(statusEvent.m_leftMouseButton)
		{
		case UIInteractionStack.MouseButtonType.Held:
			shouldAffectDrag = true;
			break;
		case UIInteractionStack.MouseButtonType.NotPressed:
			shouldAffectHover = true;
			shouldAffectDrag = true;
			break;
		case UIInteractionStack.MouseButtonType.PressedDownThisFrame:
			shouldAffectHover = true;
			break;
		}

		// Hover follows the pointer. Staying on the same item sends Hovering with fresh point data
		// instead of a second HoverOver.
		if(shouldAffectHover)
		{
			if(m_currentlyHoveredSelectable!=newSelectable)
			{
				if(m_currentlyHoveredSelectable!=null)
				{
					m_currentlyHoveredSelectable.HoverOff();
				}
				m_currentlyHoveredSelectable = newSelectable;
				if(newSelectable!=null)
				{
					m_currentlyHoveredSelectable.HoverOver(new UISelectable.InteractionData(pi));
				}
			}
			else if(m_currentlyHoveredSelectable!=null)
			{
				m_currentlyHoveredSelectable.Hovering(new UISelectable.InteractionData(pi));
			}
		}
		else
		{
			// While the button is held or on the release frame, hover is cleared.
			if(m_currentlyHoveredSelectable!=null)
			{
				m_currentlyHoveredSelectable.HoverOff();
				m_currentlyHoveredSelectable = null;
			}
		}

		// On press and release frames, a hold already in progress ends with PressUp only when
		// released over the same item. Releasing elsewhere, or a new press while one is held, ends
		// it with Release instead. With nothing held, a press over an item starts a new hold.
		if(!shouldAffectDrag)
		{
			if(m_currentlyDownSelectable!=null)
			{
				if(m_currentlyDownSelectable==newSelectable && statusEvent.m_leftMouseButton == UIInteractionStack.MouseButtonType.ReleasedThisFrame)
				{
					m_currentlyDownSelectable.PressUp(new UISelectable.InteractionData(pi));
					m_currentlyDownSelectable = null;
				}
				else
				{
					m_currentlyDownSelectable.Release();
					m_currentlyDownSelectable = null;
				}
			}
			else if(newSelectable!=null && statusEvent.m_leftMouseButton == UIInteractionStack.MouseButtonType.PressedDownThisFrame)
			{
				m_currentlyDownSelectable = newSelectable;
				m_currentlyDownSelectable.PressDown(new UISelectable.InteractionData(pi));
			}
		}
		else
		{
			// While held over the pressed item, the item gets Drag. Off the item, OffDrag receives
			// the pointer position converted to world space through the pressed item's camera.
			// With the button up, nothing changes here.
			if(m_currentlyDownSelectable!=null)
			{
				if(m_currentlyDownSelectable==newSelectable && statusEvent.m_leftMouseButton == UIInteractionStack.MouseButtonType.Held)
				{
					m_currentlyDownSelectable.Drag(new UISelectable.InteractionData(pi));
				}
				else if(statusEvent.m_leftMouseButton == UIInteractionStack.MouseButtonType.Held)
				{
					var camera = UIInteractionStack.Instance.GetCameraFor(m_currentlyDownSelectable);
					var pos = camera.GetCamera().ScreenToWorldPoint(statusEvent.m_screenPosition);
					m_currentlyDownSelectable.OffDrag(new UISelectable.InteractionData(pos));
				}
			}
		}

		if(m_blockMouseActionsAlways)
		{
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		else if(m_blockMouseActionsOnlyOnPointing && newSelectable!=null)
		{
			return UIInteractionStack.EventResponse.BlockEventPass;
		}

		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	/// <summary>
	/// Called when a higher filter claimed this mouse event: any hold is cancelled with Release and
	/// hover is cleared.
	/// </summary>
	public override void SendMouseBlank()
	{
		if(m_currentlyDownSelectable!=null)
		{
			m_currentlyDownSelectable.Release();
			m_currentlyDownSelectable = null;
		}
		if(m_currentlyHoveredSelectable!=null)
		{
			m_currentlyHoveredSelectable.HoverOff();
			m_currentlyHoveredSelectable = null;
		}
	}

	/// <summary>
	/// Uses the same cleanup as a blocked event, so nothing stays pressed or hovered once the
	/// filter is off the active stack.
	/// </summary>
	public override void OnLeaveInputStack()
	{
		if(m_currentlyDownSelectable!=null)
		{
			m_currentlyDownSelectable.Release();
			m_currentlyDownSelectable = null;
		}
		if(m_currentlyHoveredSelectable!=null)
		{
			m_currentlyHoveredSelectable.HoverOff();
			m_currentlyHoveredSelectable = null;
		}
	}

	public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
	{
		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	public override UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
	{
		return UIInteractionStack.EventResponse.PassEventThrough;
	}
}
