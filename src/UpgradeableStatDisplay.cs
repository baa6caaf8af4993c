/*
 * Shows an integer stat as a number and as bars scaled to the range set by SetMinMax. The
 * one-argument SetStat fills only the main bar. The two-argument form also shows a comparison
 * value, drawing the gain or loss on a second bar and the signed difference in a coloured label.
 */
using GarvoFen;
using UnityEngine;

public class UpgradeableStatDisplay : MonoBehaviour
{
	[SerializeField]
	private TextSetter m_numericalValueText;

	[SerializeField]
	private TextSetter m_numericalChangeValueText;

	[SerializeField]
	private ScalingProgressBar m_mainProgressBar;

	[SerializeField]
	private ScalingProgressBar m_betterStatProgressBar;

	[SerializeField]
	private ScalingProgressBar m_worseStatProgressBar;

	[SerializeField]
	private float m_min;

	[SerializeField]
	private float m_max;

	[SerializeField]
	private Color m_fontColorBetter;

	[SerializeField]
	private Color m_fontColorWorse;

	public void SetMinMax(float min, float max)
	{
		m_min=min;
		m_max=max;
	}

	public void SetStat(int value)
	{
		// InverseLerp clamps to 0..1; e.g. a range of 0 to 200 and a value of 50 give 0.25.
		float t=Mathf.InverseLerp(m_min,m_max,value);
		m_mainProgressBar.SetValue(t);
		m_betterStatProgressBar.SetValue(0f);
		m_worseStatProgressBar.SetValue(0f);
		m_numericalValueText.SetText(new ProcessedLanguageDataHelpers.ProcessedLanguageInt(value).GetProcessed());
		m_numericalChangeValueText.SetText(ProcessedLanguageData.ProcessedString.Empty);
	}

	public void SetStat(int value,int comparisonValue)
	{
		float valueT=Mathf.InverseLerp(m_min,m_max,value);
		float comparisonT=Mathf.InverseLerp(m_min,m_max,comparisonValue);
		// E.g. with a range of 0-200, value 80 and comparison 100 give main 0.4, better bar 0.5
		// and the label +20. Equal values take the else branch, with main and worse bars at the
		// same fill.
		if(comparisonT>valueT)
		{
			m_mainProgressBar.SetValue(valueT);
			m_betterStatProgressBar.SetValue(comparisonT);
			m_worseStatProgressBar.SetValue(0f);
		}
		else
		{
			m_mainProgressBar.SetValue(comparisonT);
			m_betterStatProgressBar.SetValue(0f);
			m_worseStatProgressBar.SetValue(valueT);
		}
		m_numericalValueText.SetText(new ProcessedLanguageDataHelpers.ProcessedLanguageInt(value).GetProcessed());
		int difference=comparisonValue-value;
		// An equal comparison clears the label and leaves its colour as it was.
		if(difference==0)
		{
			m_numericalChangeValueText.SetText(ProcessedLanguageData.ProcessedString.Empty);
		}
		else if(difference>0)
		{
			m_numericalChangeValueText.SetText(new ProcessedLanguageDataHelpers.ProcessedLanguageInt(difference,"+{0}",false).GetProcessed());
			m_numericalChangeValueText.SetColor(m_fontColorBetter);
		}
		else
		{
			m_numericalChangeValueText.SetText(new ProcessedLanguageDataHelpers.ProcessedLanguageInt(difference,"{0}",false).GetProcessed());
			m_numericalChangeValueText.SetColor(m_fontColorWorse);
		}
	}
}
