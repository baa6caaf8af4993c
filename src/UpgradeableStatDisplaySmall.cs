/*
 * Shows one integer stat and tints its text and every tint sprite by how the value compares to a
 * comparison value: better when higher, worse when lower, the same colour when equal.
 */
using UnityEngine;

public class UpgradeableStatDisplaySmall : MonoBehaviour
{
	[SerializeField]
	private TextSetter m_textValueSetter;

	[SerializeField]
	private tk2dBaseSprite[] m_tintSprites;

	[SerializeField]
	private Color m_betterColor;

	[SerializeField]
	private Color m_worseColor;

	[SerializeField]
	private Color m_sameColor;

	[SerializeField]
	private tk2dBaseSprite m_sprite;

	public void SetSprite(string sprite)
	{
		m_sprite.SetSprite(sprite);
	}

	public void SetDisplayStat(int value,int comparisonValue)
	{
		m_textValueSetter.SetText(new ProcessedLanguageDataHelpers.ProcessedLanguageInt(value).GetProcessed());
		Color color=m_sameColor;
		// Here the first argument being higher counts as better, the reverse of
		// UpgradeableStatDisplay, where a higher comparison value is the gain.
		if(value>comparisonValue)
		{
			color=m_betterColor;
		}
		else if(value<comparisonValue)
		{
			color=m_worseColor;
		}
		tk2dBaseSprite[] tintSprites=m_tintSprites;
		foreach(tk2dBaseSprite tintSprite in tintSprites)
		{
			tintSprite.color=color;
		}
		m_textValueSetter.SetColor(color);
	}
}
