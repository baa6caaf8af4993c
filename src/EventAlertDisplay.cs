/*
 * Drives one alert slot: shows or hides its game object, fills the main text, progress bar and
 * time text, and switches between the with-timer and without-timer layouts and among four coloured
 * background bars. Three Show overloads cover countdown, bar-text and text-only alerts; each
 * activates the object if it was hidden and leaves exactly one background bar active. Two flags
 * remember the shown and timer-layout states so activation and layout switches happen only on
 * change.
 */
using Common;
using static ProcessedLanguageDataHelpers;
using GarvoFen;
using UnityEngine;

public class EventAlertDisplay : MonoBehaviour
{
    public enum BackgroundType
    {
        Blue,
        Red,
        Green,
        Purple
    }

    [SerializeField]
    private TextSetter m_mainText;

    [SerializeField]
    private ScalingProgressBar m_progressBar;

    [SerializeField]
    private TextSetter m_timeText;

    [SerializeField]
    private GameObject m_withTimer;

    [SerializeField]
    private GameObject m_withoutTimer;

    [SerializeField]
    private GameObject m_blueBar;

    [SerializeField]
    private GameObject m_greenBar;

    [SerializeField]
    private GameObject m_redBar;

    [SerializeField]
    private GameObject m_purpleBar;

    /// <summary>
    /// Keeps repeated Show calls from reactivating the object and makes Hide do nothing when
    /// already hidden.
    /// </summary>
    private bool m_isShowing;
    /// <summary>
    /// Starts false, so the layout groups keep their scene state until a Show call changes the
    /// flag.
    /// </summary>
    private bool m_isShowingTimer;

    private BackgroundType m_backgroundType = BackgroundType.Red;

    private ReactorDrivenSystem m_currentReactorSystem;

    /// <summary>
    /// Reused by the countdown overload to format whole seconds.
    /// </summary>
    private ProcessedLanguageTime m_countdownTime = new ProcessedLanguageDataHelpers.ProcessedLanguageTime(true);

    public void Hide()
    {   
        
        // Uses CustomActivate when the object is active in the hierarchy and plain SetActive
        // otherwise, clearing m_isShowing either way.
        if (m_isShowing == true)
        {
            if (gameObject.activeInHierarchy)
            {
                this.gameObject.CustomActivate(false);


                m_isShowing = false;
            }
            else
            {
                gameObject.SetActive(false);
                m_isShowing = false;
            }
        }
    }

    /// <summary>
    /// Bar-text variant: barText goes into the time text slot, so it uses the with-timer layout
    /// just like the countdown.
    /// </summary>
    public void Show(ProcessedLanguageData.ProcessedString text, float progress, BackgroundType backgroundType, ProcessedLanguageData.ProcessedString barText)
    {
        if (m_isShowing == false)
        {
            m_isShowing = true;

            this.gameObject.CustomActivate(true);
        }

        m_progressBar.SetValue(progress);
        m_timeText.SetText(barText);
        m_mainText.SetText(text);

        if (m_isShowingTimer == false)
        {
            m_isShowingTimer = true;

            m_withoutTimer.SetActive(false);
            m_withTimer.SetActive(true);
        }

        m_backgroundType = backgroundType;

        // Only the bar matching the enum value is active, so one background shows at a time.
        m_blueBar.SetActive(m_backgroundType == BackgroundType.Blue);
        m_greenBar.SetActive(m_backgroundType == BackgroundType.Green);
        m_redBar.SetActive(m_backgroundType == BackgroundType.Red);
        m_purpleBar.SetActive(m_backgroundType == BackgroundType.Purple);
    }

    public void Show(ProcessedLanguageData.ProcessedString text, float progress, float time, BackgroundType backgroundType)
    {
        if (m_isShowing == false)
        {
            m_isShowing = true;

            this.gameObject.CustomActivate(true);
        }

        m_progressBar.SetValue(progress);

        // The countdown is floored to whole seconds, so 12.8 shows as 12.
        m_countdownTime.SetTimeValues(Mathf.FloorToInt(time));

        m_timeText.SetText(m_countdownTime.GetProcessed());
        m_mainText.SetText(text);

        if (m_isShowingTimer == false)
        {
            m_isShowingTimer = true;

            m_withoutTimer.SetActive(false);
            m_withTimer.SetActive(true);
        }

        m_backgroundType = backgroundType;

        m_blueBar.SetActive(m_backgroundType == BackgroundType.Blue);
        m_greenBar.SetActive(m_backgroundType == BackgroundType.Green);
        m_redBar.SetActive(m_backgroundType == BackgroundType.Red);
        m_purpleBar.SetActive(m_backgroundType == BackgroundType.Purple);
    }

    // For non timer
    public void Show(ProcessedLanguageData.ProcessedString text, BackgroundType backgroundType)
    {
        if (m_isShowing == false)
        {
            m_isShowing = true;

            this.gameObject.CustomActivate(true);
        }

        if (m_isShowingTimer == true)
        {
            m_isShowingTimer = false;

            m_withoutTimer.SetActive(true);
            m_withTimer.SetActive(false);

        }

        m_mainText.SetText(text);

        m_backgroundType = backgroundType;

        m_blueBar.SetActive(m_backgroundType == BackgroundType.Blue);
        m_greenBar.SetActive(m_backgroundType == BackgroundType.Green);
        m_redBar.SetActive(m_backgroundType == BackgroundType.Red);
        m_purpleBar.SetActive(m_backgroundType == BackgroundType.Purple);
    }
}
