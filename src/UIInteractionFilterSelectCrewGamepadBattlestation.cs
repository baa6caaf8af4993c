/*
 * Lets the player hold the back button and step through battle station crew panels with the left
 * stick. A release without any step raises OnDeselect. Panels come from the select list when one
 * is assigned, otherwise from the recruitment screen. While the button is held, other buttons
 * except Start and highlight passes are blocked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIInteractionFilterSelectCrewGamepadBattlestation : UIInteractionFilter
{
	[SerializeField]
	private BattleStationCrewSelectList m_list;

	[SerializeField]
	private RecruitmentScreenController m_recruitmentScreen;

	/// <summary>
	/// Panel this filter last selected. It is cleared on entering and leaving the stack, so the
	/// first step then starts from an end of the list.
	/// </summary>
	private BattleStationCrewPanel m_currentlySelectedPanel;

	private bool m_hasMoved;

	private bool m_isDown;

	/// <summary>
	/// Raised on a back-button tap, only when a panel is selected and the stick did not step during
	/// the hold.
	/// </summary>
	public event Action OnDeselect;

	public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
	{
		if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.BackButton)
		{
			if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
			{
				m_hasMoved = false;
				m_isDown = true;
			}
			if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
			{
				m_isDown = false;
				if (!m_hasMoved && m_currentlySelectedPanel != null)
				{
					this.OnDeselect();
				}
			}
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		if (m_isDown && buttonEvent.m_buttonPressed != UIInteractionStack.PressedButton.StartButton)
		{
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	public override UIInteractionStack.EventResponse SendHighlightPass()
	{
		if (m_isDown)
		{
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	public override void OnEnterInputStack()
	{
		m_isDown = false;
		m_currentlySelectedPanel = null;
	}

	public override void OnLeaveInputStack()
	{
		m_isDown = false;
		m_currentlySelectedPanel = null;
	}

	public override void SendHighlightBlock()
	{
		// Ends the hold without raising OnDeselect, whatever happened during it.
		m_isDown = false;
	}

	private void DoSelect(Vector2Int axisMovement)
	{
		List<BattleStationCrewPanel> allPanels = ((!(m_list != null)) ? m_recruitmentScreen.GetAllPanels() : m_list.GetAllPanels());
		// Up gives a negative y step, moving to a lower index. A mostly horizontal move steps by x
		// in list order, with no sorting.
		int step = -axisMovement.y;
		if (Mathf.Abs(axisMovement.x) > Mathf.Abs(axisMovement.y))
		{
			step = axisMovement.x;
		}
		int currentIndex = -1;
		// With no panel selected, step -1 starts at Count and so tries the last panel first.
		// Otherwise the search starts just before index 0.
		currentIndex = ((!(m_currentlySelectedPanel != null)) ? ((step != -1) ? (-1) : allPanels.Count) : allPanels.IndexOf(m_currentlySelectedPanel));
		int candidateIndex = currentIndex + step;
		for (int i = 0; i < allPanels.Count; i++)
		{
			if (candidateIndex < 0)
			{
				candidateIndex = allPanels.Count - 1;
			}
			if (candidateIndex >= allPanels.Count)
			{
				candidateIndex = 0;
			}
			// Disabled panels are skipped, and wrapping at both ends bounds the search to one pass
			// over the list.
			if (allPanels[candidateIndex].GetSelectable().IsInteractionEnabled())
			{
				allPanels[candidateIndex].GetSelectable().PressDown();
				allPanels[candidateIndex].GetSelectable().PressUp();
				// Stores the panel directly, unlike the crew filter, which reads the selection
				// back from ContextControl.
				m_currentlySelectedPanel = allPanels[candidateIndex];
				break;
			}
			candidateIndex += step;
		}
	}

	public override UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
	{
		if (m_isDown && axisInput.m_axis == UIInteractionStack.StandardAxis.LeftStick)
		{
			if (axisInput.m_axisValueRepeat)
			{
				DoSelect(axisInput.m_axisValueDigital);
				m_hasMoved = true;
			}
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		return UIInteractionStack.EventResponse.PassEventThrough;
	}
}
