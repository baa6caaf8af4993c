/*
 * Describes one selectable battle-station area set up in the inspector: the UI screen it opens,
 * the camera index to move to, its alert source and a how-to-play reference. Its title is looked
 * up in the language catalogue on each call. It counts as unlocked once the campaign research
 * total reaches a set minimum.
 */
using UnityEngine;


public class BattleStationArea : MonoBehaviour
{
	[SerializeField]
    private UIScreen m_associatedScreen;

	[SerializeField]
	[NamedText]
	private string m_screenTitle;

	[SerializeField]
	private int m_targetCameraIndex;

    [SerializeField]
    private BattlestationAlertDisplay m_alertInformation;

	[SerializeField]
    private int m_minResearchBeforeUnlock;


	[SerializeField]
	private bool m_availableInDemo = true;

	[SerializeField]
	private string m_howToPlayRef;

	public bool IsUnlocked()
    {
		// Uses >=, so with the default minimum of 0 the area is unlocked whenever research is zero
		// or more; a minimum of 3 needs research of at least 3.
		return JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetResearch() >= m_minResearchBeforeUnlock;
	}

	public BattlestationAlertDisplay.AlertType GetAlert()
    {
		return m_alertInformation.GetAlertType();
	}

    public UIScreen GetScreen()
	{
        return m_associatedScreen;
	}

	public int GetTargetCameraIndex()
	{
		return m_targetCameraIndex;
	}

	public ProcessedLanguageData.ProcessedString GetNamedText()
	{
		return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_screenTitle).GetProcessed();
	}

	public string GetHowToPlayRef()
    {
		return m_howToPlayRef;
    }

}
