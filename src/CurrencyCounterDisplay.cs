/*
 * Shows one currency total as a number that counts toward the live value instead of jumping to it.
 * Each frame Update reads the live value through GetValue. After a change it waits half a second,
 * then moves m_currentValue toward the live value at a speed that grows with the gap, redrawing
 * through SetText. SetShouldBePlayingAudio wraps each counting run in a start and an end audio
 * event, tracked by m_isPlayingSound and m_audioStartValue. OnDisable closes any open run.
 */
using UnityEngine;
using WingroveAudio;

public class CurrencyCounterDisplay : MonoBehaviour
{
	public enum Currency
	{
		Credits,
		Research,
		InMissionXP
	}

	[SerializeField]
	private Currency m_currencyToDisplay;

	[SerializeField]
	private TextSetter m_textSetter;

	[SerializeField]
	private bool m_playAudio;

	[AudioEventName]
	[SerializeField]
	private string m_counterUpStart;

	[AudioEventName]
	[SerializeField]
	private string m_counterDownStart;

	[AudioEventName]
	[SerializeField]
	private string m_counterUpEnd;

	[AudioEventName]
	[SerializeField]
	private string m_counterDownEnd;

	[SerializeField]
	private GameObject m_updateFlash;

	private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_bigIntDisplay = new ProcessedLanguageDataHelpers.ProcessedLanguageInt("{0:N0}", true);

	private int m_currentValue;

	private int m_lastFlashValue;

	private bool m_isPlayingSound;

	private int m_audioStartValue;

	/// <summary>
	/// Counts down while the shown and live values differ; it is reset to 0.5 whenever they match,
	/// so counting starts half a second after a change.
	/// </summary>
	private float m_creditDelay;

	private int GetValue()
	{
		switch (m_currencyToDisplay)
		{
		case Currency.Credits:
			return JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetCredits();
		case Currency.Research:
			return JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetResearch();
		case Currency.InMissionXP:
			return JalreFen.Singleton<ObjectiveManager>.Instance.GetCurrentXP();
		default:
			return 0;
		}
	}

	private void Start()
	{
		m_currentValue = GetValue();
		SetText();
	}

	private void SetText()
	{
		m_bigIntDisplay.SetValue(m_currentValue);
		m_textSetter.SetText(m_bigIntDisplay.GetProcessed());
	}

	private void OnDisable()
	{
		SetShouldBePlayingAudio(false);
	}

	private void SetShouldBePlayingAudio(bool shouldPlay)
	{
		// The early return keeps start and end events alternating, so neither is posted twice in a
		// row.
		if (!m_playAudio || shouldPlay == m_isPlayingSound)
		{
			return;
		}
		if (shouldPlay)
		{
			m_audioStartValue = m_currentValue;
			if (GetValue() > m_currentValue)
			{
				WingroveRoot.Instance.PostEvent(m_counterUpStart);
			}
			else
			{
				WingroveRoot.Instance.PostEvent(m_counterDownStart);
			}
		}
		else if (m_currentValue > m_audioStartValue)
		{
			WingroveRoot.Instance.PostEvent(m_counterUpEnd);
		}
		else
		{
			WingroveRoot.Instance.PostEvent(m_counterDownEnd);
		}
		m_isPlayingSound = shouldPlay;
	}

	private void Update()
	{
		int value = GetValue();
		if (m_currentValue != value)
		{
			m_creditDelay -= Time.deltaTime;
			if (m_creditDelay < 0f)
			{
				int difference = value - m_currentValue;
				float gap = Mathf.Abs(difference);
				// The rate in units per second rises tenfold per band of gap; e.g. a gap of 5,000
				// uses 20,000/s, so a 0.02 s frame steps 400.
				float countRate = 200f;
				if (gap > 100000f)
				{
					countRate = 2000000f;
				}
				else if (gap > 10000f)
				{
					countRate = 200000f;
				}
				else if (gap > 1000f)
				{
					countRate = 20000f;
				}
				else if (gap > 100f)
				{
					countRate = 2000f;
				}
				// The step is clamped to the remaining gap so it never overshoots, and deltaTime
				// is capped at one second.
				float step = Mathf.Sign(difference) * Mathf.Clamp(countRate * Mathf.Clamp01(Time.deltaTime), 0f - Mathf.Abs(difference), Mathf.Abs(difference));
				// A step under one unit would round to zero and stall, so it becomes ±1.
				if (Mathf.Abs(step) < 1f)
				{
					step = Mathf.Sign(step);
				}
				m_currentValue += Mathf.RoundToInt(step);
				SetText();
				SetShouldBePlayingAudio(shouldPlay: true);
				// Restarts the flash by toggling its object off and on, only when the live value
				// rises above the last flashed value, which starts at 0.
				if (GetValue() > m_lastFlashValue)
				{
					if (m_updateFlash != null)
					{
						m_updateFlash.SetActive(value: false);
						m_updateFlash.SetActive(value: true);
					}
					m_lastFlashValue = GetValue();
				}
			}
		}
		else
		{
			m_creditDelay = 0.5f;
			SetShouldBePlayingAudio(shouldPlay: false);
		}
	}
}
