/*
 * A med bay panel with a leave button that calls LeaveMedBay on its station. Each frame it also
 * shows the station's normalised capacity as a rounded percentage.
 */
using UnityEngine;

public class MedBayStationPanel : StationPanel
{
#pragma warning disable 0649
    [SerializeField]
    private UISelectable m_leaveButton;
    [SerializeField]
    private TextSetter m_remainingAmountText;
#pragma warning restore 0649
    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_percentageText = new ProcessedLanguageDataHelpers.ProcessedLanguageInt(0, "{0}%", false);

    // Use this for initialization
    void Start()
    {
        m_leaveButton.OnClick += LeaveStation;
    }

    void LeaveStation()
    {
        ((MedicalBayStation)GetStation()).LeaveMedBay();
    }

    // Update is called once per frame
    void Update()
    {
        MedicalBayStation medBayStation = (MedicalBayStation)GetStation();
        // For example, a capacity of 0.634 becomes RoundToInt(63.4) = 63 and is shown as "63%".
        m_percentageText.SetValue(Mathf.RoundToInt(medBayStation.GetCapacityNormalised() * 100f));
        
        m_remainingAmountText.SetText(m_percentageText.GetProcessed());
    }
}
