using UnityEngine;
using System;
using JalreFen;

/// <summary>
/// One of the category buttons that determines the type of item being used, across all crew members again.
/// </summary>
public class CrewGearCategorySelectButton : MonoBehaviour
{
    [SerializeField] TwoStateButton m_button;
    [SerializeField] CrewEquipmentCatalogueItem.CrewEquipmentType m_selectionType;
    [SerializeField] [NamedText] string m_categoryTitle;

    [SerializeField] MeshRenderer m_imageQuad;

    [SerializeField] GameObject m_alertDisplay;

    // The material on the quad
    private Material m_imageMat;

    /// <summary>
    /// what type of item this is so that the browser knows what to show
    /// </summary>
    public event Action<CrewEquipmentCatalogueItem.CrewEquipmentType, string> OnSelectGearType;

    private void Start()
    {
        m_button.OnClick += () =>
        {
            if (OnSelectGearType != null)
            {
                OnSelectGearType(m_selectionType, m_categoryTitle);
            }
        };
    }

    /// <summary>
    /// Pass in the crew member so we can figure out what this slot is
    /// occupied by
    /// </summary>
    public void RefreshIcon(CrewMemberData cmd)
    {
        // The material is fetched on the first refresh. Reading .material gives this renderer its
        // own instance, so texture changes don't reach other quads.
        if (m_imageMat == null)
        {
            m_imageMat = m_imageQuad.material;
        }

        var currentEquipment = cmd.GetEquipment().GetItem(m_selectionType);

        // If no variants then show the default icon
        if (currentEquipment.GetIcon() != null)
        {
            m_imageMat.mainTexture = currentEquipment.GetIcon();
        } else
        {
            // Items without a single icon show the icon of the crew member's equipped variant.
            int variantIndex = cmd.GetEquipment().GetVariantIndex(m_selectionType);

            // Fallback to the variant icons if possible
            m_imageMat.mainTexture = currentEquipment.GetIconVariant(variantIndex);
        }
    }

    /// <summary>
    /// Ensure that the browser picks up this item
    /// </summary>
    public void ForceSelect()
    {
        if (OnSelectGearType != null)
        {
            OnSelectGearType(m_selectionType, m_categoryTitle);
        }
    }

    /// <summary>
    /// Make this button specifically highlighted or not at all
    /// </summary>
    public void SetHighlighted(bool highlighted)
    {
        m_button.SetHighlighted(highlighted);
        // Highlight and default state are always set together for category buttons.
        m_button.SetIsDefault(highlighted);
    }

    public CrewEquipmentCatalogueItem.CrewEquipmentType GetSelectionType()
    {
        return this.m_selectionType;
    }

    // Refresh alert display
    private void Update()
    {
        // Polled every frame, so the alert follows the save data without any event. SelectGearType
        // clears it when this category is opened.
        bool anyNew = SaveTypeAccess.Instance.GetCampaignData().GetData().
            IsCrewGearCategoryUnlocked((int)m_selectionType);

        m_alertDisplay.SetActive(anyNew);
    }
}
