/*
 * SetHovered and SetSelected each store their flag and call Refresh, which keeps a single flash
 * handle. While either flag is set, Refresh adds or updates that flash in the chosen colour; once
 * both are off, it removes the flash and drops the handle.
 */
using UnityEngine;

/// <summary>
/// Shows the character's outline while hovered or selected; selection takes priority over hover.
/// </summary>
public class CharacterOutlines : MonoBehaviour
{
	[SerializeField]
	private FlashManager m_outlineFlashManager;

	[SerializeField]
	private Color m_hoveredColor = Color.white;

	[SerializeField]
	private Color m_selectedColor = Color.yellow;

	private bool m_isHovered;

	private bool m_isSelected;

	private FlashManager.ActiveFlash m_outlineFlash;

	public void SetHovered(bool isHovered)
	{
		m_isHovered = isHovered;
		Refresh();
	}

	public void SetSelected(bool isSelected)
	{
		m_isSelected = isSelected;
		Refresh();
	}

	private void Refresh()
	{
		if (m_isSelected || m_isHovered)
		{
			// The returned handle is stored so that the next Refresh passes it back in and
			// RemoveFlash can later find it.
			m_outlineFlash = m_outlineFlashManager.AddOrUpdateFlash(0f, 0f, 0f, 1, 0f, m_isSelected ? m_selectedColor : m_hoveredColor, m_outlineFlash);
		}
		else if (m_outlineFlash != null)
		{
			m_outlineFlashManager.RemoveFlash(m_outlineFlash);
			// Clearing the handle means the next hover or selection passes null rather than a
			// removed flash.
			m_outlineFlash = null;
		}
	}
}
