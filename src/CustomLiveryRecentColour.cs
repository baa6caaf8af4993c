/*
 * Swatch button holding one colour. Releasing it reports its index through OnClickCallback. The
 * active hierarchy marks the selected swatch, and the hover highlight hides while pressed and
 * returns on release if still hovered.
 */
using System;
using UnityEngine;

public class CustomLiveryRecentColour : UISelectable
{
	[SerializeField]
	private tk2dBaseSprite m_sprite;

	[SerializeField]
	private GameObject m_activeHierarchy;

	[SerializeField]
	private GameObject m_hoverHierarchy;

	private Color m_color = Color.white;

	private int m_index;

	public Action<int> OnClickCallback;

	private bool m_isHovered;

	public Color GetColour()
	{
		return m_color;
	}

	public void SetActive(bool active)
	{
		m_activeHierarchy.SetActive(active);
	}

	public void SetData(Color c)
	{
		m_color = c;
		m_sprite.color = c;
	}

	/// <summary>
	/// Resets the swatch to white and stores the index it will report.
	/// </summary>
	public void Setup(int index, bool active)
	{
		m_index = index;
		m_activeHierarchy.SetActive(active);
		SetData(Color.white);
	}

	public override void PressUp()
	{
		// OnClickCallback must be assigned first; CustomLiveryColorSelect does this in Awake.
		OnClickCallback(m_index);
		if (m_isHovered)
		{
			m_hoverHierarchy.SetActive(value: true);
		}
	}

	public override void PressDown()
	{
		m_hoverHierarchy.SetActive(value: false);
	}

	public override void HoverOver()
	{
		m_hoverHierarchy.SetActive(value: true);
		m_isHovered = true;
	}

	public override void HoverOff()
	{
		m_hoverHierarchy.SetActive(value: false);
		m_isHovered = false;
	}
}
