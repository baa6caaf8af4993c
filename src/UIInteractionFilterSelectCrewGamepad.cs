/*
 * Lets the player hold the back button to cycle the selected crew member with the left stick. A
 * quick press that does not move the stick deselects instead. While the button is held, game time
 * is slowed, a bump animation shows, selection mode is on, and other buttons except Start and
 * highlight passes are blocked. Entering or leaving the stack, or a highlight block, cancels the
 * hold.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIInteractionFilterSelectCrewGamepad : UIInteractionFilter
{
	[SerializeField]
	private GameSpeedTimeManager.TimeModifier m_timeModifierWhileSelecting;

	[SerializeField]
	private Animator m_showBumpAnimator;

	/// <summary>
	/// Selection as last seen by this filter. It is read at press time and refreshed after each
	/// stick step.
	/// </summary>
	private CharacterAvatar m_currentlySelectedAvatar;

	/// <summary>
	/// Set by any stick step during the hold. It decides on release whether the press was a tap
	/// (deselect) or a cycle.
	/// </summary>
	private bool m_hasMoved;

	private bool m_isDown;

	public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
	{
		if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.BackButton)
		{
			if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
			{
				m_hasMoved = false;
				m_isDown = true;
				JalreFen.Singleton<GameSpeedTimeManager>.Instance.AddTimeModifier(m_timeModifierWhileSelecting);
				m_currentlySelectedAvatar = JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter();
				m_showBumpAnimator.SetBool("IsBumpOn", value: true);
				JalreFen.Singleton<ContextControl>.Instance.SetIsInSelectionMode(isInSelectionMode: true);
			}
			if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
			{
				m_isDown = false;
				m_showBumpAnimator.SetBool("IsBumpOn", value: false);
				JalreFen.Singleton<GameSpeedTimeManager>.Instance.RemoveTimeModifier(m_timeModifierWhileSelecting);
				// Deselects only on a tap, and only if a crew member was selected when the button
				// went down.
				if (!m_hasMoved && m_currentlySelectedAvatar != null)
				{
					JalreFen.Singleton<ContextControl>.Instance.SelectCrewCharacter(null);
				}
				JalreFen.Singleton<ContextControl>.Instance.SetIsInSelectionMode(isInSelectionMode: false);
			}
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		// While held, every button but Start is swallowed, so only Start reaches lower filters.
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
		m_showBumpAnimator.SetBool("IsBumpOn", value: false);
		JalreFen.Singleton<GameSpeedTimeManager>.Instance.RemoveTimeModifier(m_timeModifierWhileSelecting);
		JalreFen.Singleton<ContextControl>.Instance.SetIsInSelectionMode(isInSelectionMode: false);
	}

	public override void OnLeaveInputStack()
	{
		m_isDown = false;
		if (m_showBumpAnimator != null)
		{
			m_showBumpAnimator.SetBool("IsBumpOn", value: false);
		}
		// Each singleton and the animator is checked before use here, so leaving the stack does
		// not call into an absent instance.
		if (JalreFen.Singleton<GameSpeedTimeManager>.Instance != null)
		{
			JalreFen.Singleton<GameSpeedTimeManager>.Instance.RemoveTimeModifier(m_timeModifierWhileSelecting);
		}
		if (JalreFen.Singleton<ContextControl>.Instance != null)
		{
			JalreFen.Singleton<ContextControl>.Instance.SetIsInSelectionMode(isInSelectionMode: false);
		}
	}

	public override void SendHighlightBlock()
	{
		// Undoes everything the press did except the deselect, so a hold interrupted by a
		// highlight block never deselects.
		m_isDown = false;
		m_showBumpAnimator.SetBool("IsBumpOn", value: false);
		JalreFen.Singleton<GameSpeedTimeManager>.Instance.RemoveTimeModifier(m_timeModifierWhileSelecting);
		JalreFen.Singleton<ContextControl>.Instance.SetIsInSelectionMode(isInSelectionMode: false);
	}

	private void DoSelect(Vector2Int axisMovement)
	{
		List<CharacterAvatar> allCrew = JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew();
		// Stick up gives a negative y step, moving to a lower index. Stick right moves forward.
		int step = -axisMovement.y;
		if (Mathf.Abs(axisMovement.x) > Mathf.Abs(axisMovement.y))
		{
			Camera mainCamera = JalreFen.Singleton<ContextControl>.Instance.GetMainCamera();
			List<CharacterAvatar> sortedCrew = new List<CharacterAvatar>();
			sortedCrew.AddRange(allCrew);
			// Horizontal moves order the crew by screen x. The comparator rounds the clamped
			// difference, so members under half a pixel apart compare as equal.
			sortedCrew.Sort((CharacterAvatar left, CharacterAvatar right) => Mathf.RoundToInt(Mathf.Clamp(mainCamera.WorldToScreenPoint(left.transform.position).x - mainCamera.WorldToScreenPoint(right.transform.position).x, -1f, 1f)));
			allCrew = sortedCrew;
			step = axisMovement.x;
		}
		int currentIndex = -1;
		// With no selection, stepping backward starts past the end and stepping forward starts
		// before index 0. Example: 4 crew and step -1 start at 4, so index 3 is tried first.
		currentIndex = ((!(m_currentlySelectedAvatar != null)) ? ((step != -1) ? (-1) : allCrew.Count) : allCrew.IndexOf(m_currentlySelectedAvatar));
		int candidateIndex = currentIndex + step;
		// Tries at most Count slots and wraps at both ends, so a full circle of disabled members
		// leaves the selection unchanged.
		for (int i = 0; i < allCrew.Count; i++)
		{
			if (candidateIndex < 0)
			{
				candidateIndex = allCrew.Count - 1;
			}
			if (candidateIndex >= allCrew.Count)
			{
				candidateIndex = 0;
			}
			if (allCrew[candidateIndex].GetSelectable().IsInteractionEnabled())
			{
				// Selects by simulating a press and release on the member's selectable, then reads
				// the resulting selection back from ContextControl.
				allCrew[candidateIndex].GetSelectable().PressDown();
				allCrew[candidateIndex].GetSelectable().PressUp();
				m_currentlySelectedAvatar = JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter();
				break;
			}
			candidateIndex += step;
		}
	}

	public override UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
	{
		if (m_isDown && axisInput.m_axis == UIInteractionStack.StandardAxis.LeftStick)
		{
			// Only digital repeats step, so holding the stick cycles at the repeat rate. Every
			// left-stick event is still consumed while the button is down.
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
