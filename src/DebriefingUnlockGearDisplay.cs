/*
 * Shows one unlocked gear item in the debriefing: its title, its description and an icon texture
 * on a preview renderer.
 */
using static ProcessedLanguageData;
using JalreFen;
using UnityEngine;

public class DebriefingUnlockGearDisplay : MonoBehaviour
{
	[SerializeField]
	private TextSetter m_descriptionText;

	[SerializeField]
	private TextSetter m_titleText;

	[SerializeField]
	private Renderer m_previewDisplay;

	public void SetUp(ProcessedString description, ProcessedString title, Texture2D icon)
	{
		m_descriptionText.SetText(description);
		m_titleText.SetText(title);
		// The icon goes onto a fresh copy of the material, so other renderers that use the
		// original material keep their own texture.
		Material sharedMaterial = UnityEngine.Object.Instantiate(m_previewDisplay.material);
		m_previewDisplay.sharedMaterial = sharedMaterial;
		m_previewDisplay.sharedMaterial.mainTexture = icon;
	}
}
