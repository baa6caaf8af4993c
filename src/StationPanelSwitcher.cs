/*
 * Shows at most one panel from a fixed set, chosen by matching the panel GameObject's name, and
 * sets it up for a given character. Awake hides every panel. SetCurrentStationPanel acts only when
 * the name or the character changes. It hides the previous panel, activates the first panel with a
 * matching name, and hands the character's current station or carried item from its in-mission
 * controller to any StationPanel or CarryableItemPanel component on it.
 */
using UnityEngine;

public class StationPanelSwitcher : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_allStationPanels = null;
    private GameObject m_currentStationPanel = null;
    private string m_currentStationPanelName;
    private CharacterAvatar m_forCharacterAvatar;
    private bool m_isStationPanelShowing;

    void Awake()
    {
        foreach (var thing in m_allStationPanels)
        {
            thing.SetActive(false);
        }
    }

    public bool IsStationPanelShowing()
    {
        return m_isStationPanelShowing;
    }

    public void SetCurrentStationPanel(string reference, CharacterAvatar ca)
    {
        // Repeated calls with the same name and character return early, so SetUp is not run again.
        if (reference != m_currentStationPanelName || m_forCharacterAvatar != ca)
        {
            m_forCharacterAvatar = ca;
            m_currentStationPanelName = reference;
            if (m_currentStationPanel != null) // Currently only one panel at a time. Modify if we need more.
            {
                m_currentStationPanel.SetActive(false);
                m_currentStationPanel = null;
            }

            bool hasSetPanelInactive = false;

            // Attempt to start the new panel
            foreach (var panel in m_allStationPanels)
            {
                // The first panel whose name matches wins. An unknown name leaves no panel showing
                // and records the panel as not showing.
                if (panel.name == reference)
                {
                    hasSetPanelInactive = true;
                    m_currentStationPanel = panel;
                    panel.SetActive(true);
                    var sp = panel.GetComponent<StationPanel>();
                    if (sp != null)
                    {
                        // ca is dereferenced here, so it must be non-null whenever the name
                        // matches a panel.
                        sp.SetUp(ca, ca.GetInMissionController().GetCurrentStation());
                    }

                    var cip = panel.GetComponent<CarryableItemPanel>();
                    if (cip != null)
                    {
                        cip.SetUp(ca, ca.GetInMissionController().GetCurrentCarriedItem());
                    }

                    break;
                }
            }

            m_isStationPanelShowing = hasSetPanelInactive;
        }
    }
}
