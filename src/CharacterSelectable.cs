/*
 * Makes a crew character clickable and outlined on hover. It mirrors hover from the character's
 * matching crew list entry and recomputes selectability each frame from the character.
 */
using UnityEngine;

public class CharacterSelectable : UISelectable
{
	[SerializeField]
	private CharacterAvatar m_characterSelf;

	[SerializeField]
	private CharacterOutlines m_outlines;

	private UISelectable m_uiSelectable;

	private bool m_isPressedDown;

	/// <summary>
	/// Ties hover on the crew list entry to this character's outline. Both handlers check for a
	/// null outline.
	/// </summary>
	public void SetMatchingUISelectable(CrewMemberUISelectable uis)
	{
		uis.OnHoverBegin += delegate
		{
			if (m_outlines != null)
			{
				m_outlines.SetHovered(isHovered: true);
			}
		};
		uis.OnHoverEnd += delegate
		{
			if (m_outlines != null)
			{
				m_outlines.SetHovered(isHovered: false);
			}
		};
	}

	public override void PressDown()
	{
		m_isPressedDown = true;
	}

	public override void Release()
	{
		m_isPressedDown = false;
	}

	public override void HoverOver()
	{
		base.HoverOver();
		m_outlines.SetHovered(isHovered: true);
	}

	public override void HoverOff()
	{
		base.HoverOff();
		m_outlines.SetHovered(isHovered: false);
	}

	public override void PressUp()
	{
		// A click needs a PressDown first; a press that began elsewhere and ends here does
		// nothing.
		if (m_isPressedDown)
		{
			m_isPressedDown = false;
			DoOnClick();
		}
	}

	private void Update()
	{
		// This is re-evaluated every frame, so interaction follows CanSelect without any event.
		SetInteractionEnabled(m_characterSelf.CanSelect());
	}
}
