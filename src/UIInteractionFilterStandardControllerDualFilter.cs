/*
 * Drives controller navigation across two groups of selectables, each defined by a filter mask,
 * keeping one hovered item and at most one held item. Left-stick events move hover to the
 * best-aligned item in the current mask that shares the hovered item's UI camera. When nothing
 * qualifies, a push along the configured direction hands over to the other mask's default item.
 * Confirm press and release turn the hovered item into the held one and back. The first entry into
 * the input stack starts on mask A, and hover changes can add an instant press-and-release when
 * the active mask is set to autopress.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using JalreFen;

public class UIInteractionFilterStandardControllerDualFilter : UIInteractionFilter {
	[SerializeField]
	private UIInteractionFilterMask m_filterMaskA;
	[SerializeField]
	private UIInteractionFilterMask m_filterMaskB;

	/// <summary>
	/// Screen-space directions toward the other mask. While on A, a push whose dot with
	/// m_toFilterMaskB exceeds 0.75 switches to B if no item was found, and the same holds from B
	/// using m_toFilterMaskA.
	/// </summary>
	[SerializeField]
	private Vector2 m_toFilterMaskA;
	[SerializeField]
	private Vector2 m_toFilterMaskB;

	/// <summary>
	/// When set, every item that gains hover under that mask also gets PressDown then PressUp right
	/// away.
	/// </summary>
	[SerializeField]
	private bool m_autopressFilterA;
	[SerializeField]
	private bool m_autopressFilterB;

	/// <summary>
	/// Item held by the confirm button between press and release; while it is non-null, stick
	/// navigation is suspended.
	/// </summary>
	private UISelectable m_downItem;
	private UISelectable m_hoveredItem;

	/// <summary>
	/// Mask that stick navigation searches; it is set by OnEnterInputStack on first entry or by
	/// ResetToHovered.
	/// </summary>
	private UIInteractionFilterMask m_currentFilterMask;

	/// <summary>
	/// Moves hover to the given item from outside. Mask A is tested first, so an item matching both
	/// selects A; if neither matches, the current mask stays. The held item is cleared, so a later
	/// confirm release does nothing.
	/// </summary>
	public void ResetToHovered(UISelectable selectable)
	{
		if (m_filterMaskA.MatchesFilter(selectable))
		{
			m_currentFilterMask = m_filterMaskA;
		}
		else if (m_filterMaskB.MatchesFilter(selectable))
		{
			m_currentFilterMask = m_filterMaskB;
		}

		if (m_hoveredItem != null)
		{
			m_hoveredItem.HoverOff();
		}

		m_hoveredItem = selectable;

		if ((m_currentFilterMask == m_filterMaskA && m_autopressFilterA) || (m_currentFilterMask == m_filterMaskB && m_autopressFilterB))
		{
			m_hoveredItem.PressDown();
			m_hoveredItem.PressUp();
		}
		m_hoveredItem.HoverOver();

		m_downItem = null;
	}

	public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
	{
		switch(buttonEvent.m_buttonPressed)
		{
		// Press and release arrive as separate events, so at most one of the two branches below
		// runs per event. Confirm is consumed even when nothing is hovered.
		case UIInteractionStack.PressedButton.ConfirmButton:
			{
				if(m_hoveredItem != null && m_hoveredItem.IsInteractionEnabled() && buttonEvent.m_actionType==UIInteractionStack.ButtonPressType.PressDown)
				{
					// The hovered item leaves hover while pressed and gets it back on release.
					m_hoveredItem.HoverOff();
					m_hoveredItem.PressDown();
					m_downItem = m_hoveredItem;
				}

				if(m_downItem!=null && m_downItem.IsInteractionEnabled() && buttonEvent.m_actionType==UIInteractionStack.ButtonPressType.Release)
				{
					// On release, hover returns to the item that was held.
					m_hoveredItem = m_downItem;
					if (m_hoveredItem != null)
					{
						m_hoveredItem.HoverOver();
					}
					m_downItem.PressUp();
					m_downItem = null;
				}

				return UIInteractionStack.EventResponse.BlockEventFinishFrame;
			}
		// Back is swallowed so lower filters never see it; any other button passes through.
		case UIInteractionStack.PressedButton.BackButton: return UIInteractionStack.EventResponse.BlockEventFinishFrame;
		}
		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	public override UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
	{
		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	public override UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
	{
		switch(axisInput.m_axis)
		{
		// Only the left stick is handled, and it is consumed even when no move happens.
		case UIInteractionStack.StandardAxis.LeftStick:
			{
				// Items that became disabled are handled first: a held one is forgotten, and a
				// hovered one is replaced by the current mask's default.
				if(m_downItem!=null && m_downItem.IsInteractionEnabled()==false)
				{
					m_downItem = null;
				}
				if(m_hoveredItem!=null && m_hoveredItem.IsInteractionEnabled()==false)
				{
					FindBestHover();
				}

				if(m_downItem==null)
				{
					var axisDir = axisInput.m_axisValue;
					// A move needs both a nonzero analog value and a nonzero digital value, and it
					// fires only on events with the repeat flag set.
					if(axisDir.magnitude>0.0f && axisInput.m_axisValueDigital.magnitude>0.0f)
					{
						var normDir = axisDir.normalized;
						if(axisInput.m_axisValueRepeat)
						{
							FindInDirection(normDir);
						}
					}
				}

				return UIInteractionStack.EventResponse.BlockEventPass;
			}
		}

		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	/// <summary>
	/// Picks the next item in a stick direction. Candidates are the current mask's selectables on
	/// the same UI camera as the hovered item, compared in that camera's screen space.
	/// </summary>
	private void FindInDirection(Vector2 normDir)
	{
		// Ensures there is a hovered starting point; if the mask has no default item, nothing
		// moves.
		if(m_hoveredItem==null || m_hoveredItem.IsInteractionEnabled()==false)
		{
			FindBestHover();
		}
		if(m_hoveredItem!=null && m_hoveredItem.IsInteractionEnabled())
		{
			var items = m_currentFilterMask.GetAllSelectable();
			var itemsSubset = new List<UISelectable>();
			var currentCam = UIInteractionStack.Instance.GetCameraFor(m_hoveredItem);
			foreach(var item in items)
			{
				if(UIInteractionStack.Instance.GetCameraFor(item)==currentCam)
				{
					itemsSubset.Add(item);
				}
			}

			var posRef = currentCam.GetCamera().WorldToScreenPoint(m_hoveredItem.transform.position);

			// The hovered item is dropped and the rest are sorted nearest first by screen
			// distance. The comparer truncates the clamped difference to an int, so distances
			// under one pixel apart compare equal, e.g. 10.2 and 10.9 give -0.7, which becomes 0.
			itemsSubset.Remove(m_hoveredItem);
			itemsSubset.Sort((a,b)=>
			{
				var posA = currentCam.GetCamera().WorldToScreenPoint(a.transform.position);
				var posB = currentCam.GetCamera().WorldToScreenPoint(b.transform.position);
				var distA = (posA-posRef).magnitude;
				var distB = (posB-posRef).magnitude;
				return (int)Mathf.Clamp(distA-distB,-1.0f,1.0f);
			});

			// Walks from nearest to farthest. An item qualifies if its direction's dot with the
			// stick exceeds minDot, which starts at 0.75 (about 41 degrees off). Each pick raises
			// the bar to dot+0.125, capped at 0.95, so a farther item wins only by being clearly
			// better aligned, and a pick above 0.95 ends the search. Example: the nearest at 0.8
			// raises the bar to 0.925; a farther one at 0.9 then fails, while one at 0.93 wins and
			// sets the bar to 0.95.
			float minDot = 0.75f;
			var best = m_hoveredItem;
			foreach(var item in itemsSubset)
			{
				// Items flagged out of directional searches are skipped here but still belong to
				// the mask.
				if(item.ExcludeFromDirectionalSearches()==false)
				{
					var posB = currentCam.GetCamera().WorldToScreenPoint(item.transform.position);
					var dir = (Vector2)(posB-posRef);
					var nDir = dir.normalized;
					var dot = Vector3.Dot(nDir,normDir);
					if(dot>minDot)
					{
						best = item;
						minDot = dot + 0.125f;
						if(minDot>0.95f && dot<=0.95f)
						{
							minDot = 0.95f;
						}
						if(dot>0.95f)
						{
							break;
						}
					}
				}
			}

			if(best!=m_hoveredItem)
			{
				m_hoveredItem.HoverOff();
				m_hoveredItem = best;
				if((m_currentFilterMask == m_filterMaskA && m_autopressFilterA) || (m_currentFilterMask == m_filterMaskB && m_autopressFilterB))
				{
					m_hoveredItem.PressDown();
					m_hoveredItem.PressUp();
				}
				m_hoveredItem.HoverOver();
			}
			else
			{
				// No item lies in that direction, so try crossing to the other mask if the stick
				// points along its configured direction. If that mask has no default item, hover
				// stays where it is.
				if(m_currentFilterMask==m_filterMaskA && Vector2.Dot(normDir,m_toFilterMaskB)>0.75f)
				{
					var newFilterItem = m_filterMaskB.GetDefaultItem();
					if(newFilterItem!=null)
					{
						m_currentFilterMask = m_filterMaskB;
						m_hoveredItem.HoverOff();
						m_hoveredItem = newFilterItem;
						if(m_autopressFilterB)
						{
							m_hoveredItem.PressDown();
							m_hoveredItem.PressUp();
						}
						m_hoveredItem.HoverOver();
					}
				}
				else if(m_currentFilterMask==m_filterMaskB && Vector2.Dot(normDir,m_toFilterMaskA)>0.75f)
				{
					var newFilterItem = m_filterMaskA.GetDefaultItem();
					if(newFilterItem!=null)
					{
						m_currentFilterMask = m_filterMaskA;
						m_hoveredItem.HoverOff();
						m_hoveredItem = newFilterItem;
						if(m_autopressFilterA)
						{
							m_hoveredItem.PressDown();
							m_hoveredItem.PressUp();
						}
						m_hoveredItem.HoverOver();
					}
				}
			}
		}
	}

	/// <summary>
	/// Resets hover to the current mask's default item, which may be null and leave nothing
	/// hovered. Here hover is applied before the autopress, the reverse of the other hover paths.
	/// </summary>
	private void FindBestHover()
	{
		m_hoveredItem =  m_currentFilterMask.GetDefaultItem();
		if (m_hoveredItem != null)
		{
			m_hoveredItem.HoverOver();
			if ((m_currentFilterMask == m_filterMaskA && m_autopressFilterA) || (m_currentFilterMask == m_filterMaskB && m_autopressFilterB))
			{
				m_hoveredItem.PressDown();
				m_hoveredItem.PressUp();
			}
		}
	}

	/// <summary>
	/// Hover is turned off but the reference is kept, so re-entering the stack restores the same
	/// item.
	/// </summary>
	public override void OnLeaveInputStack()
	{
		if (m_hoveredItem != null)
		{
			m_hoveredItem.HoverOff();
		}
	}

	/// <summary>
	/// On first entry, with nothing hovered yet, navigation starts on mask A's default item.
	/// </summary>
	public override void OnEnterInputStack()
	{
		if (m_hoveredItem != null)
		{
			m_hoveredItem.HoverOver();
		}
		else
		{
			m_currentFilterMask = m_filterMaskA;
			FindBestHover();
		}
	}

	/// <summary>
	/// Highlight passes are always claimed, so the filters below receive SendHighlightBlock.
	/// </summary>
	public override UIInteractionStack.EventResponse SendHighlightPass()
	{
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	public override void SendHighlightBlock()
	{
	}
}
