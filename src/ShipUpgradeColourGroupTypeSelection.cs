/*
 * Lets the player colour one ship upgrade slot, either from the catalogue's preset colour groups
 * stepped with next and previous, or with three custom colours set in a popup. All state lives in
 * the ship upgrade save data as extra info keyed by the slot reference. ColorSelection holds the
 * group index, ColorCustom holds true or false, and Color1 to Color3 hold colour strings. Every
 * action writes to save data and then calls RefreshView, which reads everything back, updates
 * swatches and highlights, and refreshes photos. SetUp must supply the slot reference before any
 * button is used.
 */
using UnityEngine;

public class ShipUpgradeColourGroupTypeSelection : MonoBehaviour
{
    [SerializeField]
    private ShipUpgradeScreenController m_shipUpgradeScreen = null;

    [SerializeField]
    private TwoStateButton m_groupSelectionButton = null;

    [SerializeField]
    private TwoStateButton m_customSelectionButton = null;

    [SerializeField]
    private StandardButton m_nextButton = null;

    [SerializeField]
    private StandardButton m_prevButton = null;

    [SerializeField]
    private StandardButton m_customiseButton = null;

    [SerializeField]
    private tk2dBaseSprite[] m_groupColours = null;

    [SerializeField]
    private tk2dBaseSprite[] m_customColours = null;

    [SerializeField]
    private GameObject m_colourSelectPopup = null;

    /// <summary>
    /// Reloaded from save data on every RefreshView, so the saved value is what counts.
    /// </summary>
    private int m_currentSelectionIndex = 0;

    private string m_currentSlotReference = null;

    private void Awake()
    {
        m_groupSelectionButton.OnClick += SelectGroups;
        m_customSelectionButton.OnClick += SelectCustom;
        m_nextButton.OnClick += SelectNext;
        m_prevButton.OnClick += SelectPrev;
        m_customiseButton.OnClick += Customise;
    }

    /// <summary>
    /// Switches to group mode, then steps to the next group, wrapping to 0 after the last.
    /// SelectGroups runs first, so the index stepped is the one just reread from save data.
    /// Example: with 5 groups, index 4 becomes 0.
    /// </summary>
    private void SelectNext()
    {
        SelectGroups();

        m_currentSelectionIndex++;

        int count = JalreFen.Singleton<ShipUpgradeEquippableCatalogue>.Instance.GetAllColours().Count;
        if (m_currentSelectionIndex == count)
        {
            m_currentSelectionIndex = 0;
        }

        JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData().SetExtraInfo(m_currentSlotReference, "ColorSelection", m_currentSelectionIndex.ToString());

        RefreshView();
        
    }

    /// <summary>
    /// Switches to group mode and steps back one group, wrapping 0 to count - 1.
    /// </summary>
    private void SelectPrev()
    {
        SelectGroups();

        m_currentSelectionIndex--;

        int count = JalreFen.Singleton<ShipUpgradeEquippableCatalogue>.Instance.GetAllColours().Count;
        if (m_currentSelectionIndex < 0)
        {
            m_currentSelectionIndex = count - 1;
        }

        JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData().SetExtraInfo(m_currentSlotReference, "ColorSelection", m_currentSelectionIndex.ToString());
        
        RefreshView();
    }

    /// <summary>
    /// Switches to custom mode and opens the colour popup for this slot; the popup's
    /// OnColoursChanged event refreshes the swatches here.
    /// </summary>
    private void Customise()
    {
        SelectCustom();

        JalreFen.UIPopupData data = new JalreFen.UIPopupData();

        data.PopupStartCallback += (JalreFen.UIPopUp uid) =>
        {
            var popup = uid.GetComponent<ShipUpgradeCustomColourPopup>();
            popup.SetUp(m_currentSlotReference, m_shipUpgradeScreen.GetUpgradeCameraLookup(), false);
            popup.OnColoursChanged += OnColoursChange;
        };

        JalreFen.Singleton<JalreFen.UIPopupManager>.Instance.DisplayPopup(m_colourSelectPopup, data);
    }

    private void OnColoursChange()
    {
        RefreshView();
    }

    private void SelectGroups()
    {
        JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData().SetExtraInfo(m_currentSlotReference, "ColorCustom", "false");
        RefreshView();
    }

    private void SelectCustom()
    {
        JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData().SetExtraInfo(m_currentSlotReference, "ColorCustom", "true");
        RefreshView();
    }

    /// <summary>
    /// Binds this selector to a slot and shows its saved state.
    /// </summary>
    public void SetUp(string slotReference)
    {
        m_currentSlotReference = slotReference;
        RefreshView();
    }

    private void RefreshView()
    {
        var shipSaveData = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData();

        string indexData = shipSaveData.GetExtraInfo(m_currentSlotReference, "ColorSelection");
        // A missing or non-numeric saved index falls back to group 0.
        if (!int.TryParse(indexData, out m_currentSelectionIndex))
        {
            m_currentSelectionIndex = 0;
        }

        // Any value other than the exact string true counts as group mode.
        bool isCustom = shipSaveData.GetExtraInfo(m_currentSlotReference, "ColorCustom") == "true";
        m_customSelectionButton.SetHighlighted(isCustom);
        m_groupSelectionButton.SetHighlighted(!isCustom);

        var allColours = JalreFen.Singleton<ShipUpgradeEquippableCatalogue>.Instance.GetAllColours();
        // The modulo maps a stored index past the end back into range; for example, 7 with 5
        // groups picks group 2.
        var colourGroup = allColours[m_currentSelectionIndex % allColours.Count];

        // Both swatch arrays need at least three sprites.
        m_groupColours[0].color = colourGroup.GetColor1();
        m_groupColours[1].color = colourGroup.GetColor2();
        m_groupColours[2].color = colourGroup.GetColor3();

        string colour1String = shipSaveData.GetExtraInfo(m_currentSlotReference, "Color1");
        string colour2String = shipSaveData.GetExtraInfo(m_currentSlotReference, "Color2");
        string colour3String = shipSaveData.GetExtraInfo(m_currentSlotReference, "Color3");

        // Custom colours default to white when unset or not parseable as an HTML colour string.
        Color colour1 = Color.white;
        Color colour2 = Color.white;
        Color colour3 = Color.white;

        if (!string.IsNullOrEmpty(colour1String))
        {
            // An out argument is always written, even when parsing fails, so white has to be set
            // again on failure.
            if (!ColorUtility.TryParseHtmlString(colour1String, out colour1))
            {
                colour1 = Color.white;
            }
        }

        if (!string.IsNullOrEmpty(colour2String))
        {
            if (!ColorUtility.TryParseHtmlString(colour2String, out colour2))
            {
                colour2 = Color.white;
            }
        }
        if (!string.IsNullOrEmpty(colour3String))
        {
            if (!ColorUtility.TryParseHtmlString(colour3String, out colour3))
            {
                colour3 = Color.white;
            }
        }

        m_customColours[0].color = colour1;
        m_customColours[1].color = colour2;
        m_customColours[2].color = colour3;

        shipSaveData.RefreshPhotos();
    }
}
