using UnityEngine;
using System;
using JalreFen;

/// <summary>
/// Holds one crew gear button, allowing selection of an item in the current class (such as a helmet or a pair of boots)
/// </summary>
public class CrewGearItemButton : MonoBehaviour
{
    /// <summary>
    /// Renderer that shows the icon
    /// </summary>
    [SerializeField] Renderer m_itemIcon;

    // Sprites that act as markers for the passing of various stats
    [SerializeField] tk2dBaseSprite[] m_propertySprites;

    [SerializeField] UISelectable m_button;

    [SerializeField] GameObject m_equippedHierarchy;
    [SerializeField] GameObject m_notEquippedHierarchy;

    [SerializeField] TwoStateButton m_highlightButton;

    [SerializeField] TextSetter m_tmpText;

    // icon instance
    private Material m_iconMaterial;

    /// <summary>
    /// Which item this contains
    /// </summary>
    public event Action<CrewEquipmentCatalogueItem, int> OnSelectItem;

    /// <summary>
    /// Whether or not this current button is highlighted
    /// </summary>
    private bool m_isHighlighted;

    /// <summary>
    /// Which variant index is being displayed
    /// </summary>
    private int m_variantIndex;

    /// <summary>
    /// Convenience field
    /// </summary>
    private CrewEquipmentCatalogueItem m_currentItem;

    private void Awake()
    {
        m_button.OnClick += () =>
        {
            if (OnSelectItem != null)
            {
                OnSelectItem(m_currentItem, m_variantIndex);
            }
        };
    }

    /// <summary>
    /// The material created in SetUp belongs to this button, so it is destroyed with the button.
    /// </summary>
    private void OnDestroy()
    {
        // Destroy the material
        UnityEngine.Object.Destroy(m_iconMaterial);
    }

    /// <summary>
    /// Call once before anything else to ensure setup
    /// </summary>
    public void SetUp(CrewEquipmentCatalogueItem item)
    {
        m_currentItem = item;

        // Each button gets its own copy of the material, so setting its texture doesn't change
        // other buttons. SetUp must run before SetEquipped or CycleVariantIndex, which both use
        // this material.
        m_iconMaterial = UnityEngine.Object.Instantiate(m_itemIcon.material);
        m_itemIcon.sharedMaterial = m_iconMaterial;

        if (item.GetIcon() != null)
        {
            m_iconMaterial.mainTexture = item.GetIcon();
        } else
        {
            // Items without a single icon show variant 0 until SetEquipped applies the equipped
            // variant.
            m_iconMaterial.mainTexture = item.GetIconVariant(0);
        }

        // The mark number is inserted into the title text as a processed value.
        m_markNumber.SetValue(item.GetMarkIndex());

        m_tmpText.SetText(LanguageCatalogue.Instance.GetNamedText(item.GetNamedTextTitle()).
            GetProcessed(m_markNumber.GetProcessed()));

        // Set icons as relevant
        var sprites = item.GetPropertySprites();
        // Property sprites fill the slots in order. Slots past the item's sprite count are hidden,
        // and all slots are hidden if the item has no sprites.
        for (int i = 0; i < m_propertySprites.Length; ++i)
        {
            if (sprites != null && i < sprites.Length)
            {
                m_propertySprites[i].gameObject.SetActive(true);
                m_propertySprites[i].SetSprite(sprites[i]);
            } else
            {
                m_propertySprites[i].gameObject.SetActive(false);
            }
        }
    }

    public CrewEquipmentCatalogueItem GetItem()
    {
        return this.m_currentItem;
    }

    /// <summary>
    /// Set whether this is the currently equipped thing
    /// </summary>
    public void SetEquipped(bool equipped, int variantIndex)
    {
        m_variantIndex = variantIndex;

        // Only items with variants change icon here. Others keep the icon set in SetUp.
        if (m_currentItem.GetNumberOfVariants() > 0)
        {
            m_iconMaterial.mainTexture = m_currentItem.GetIconVariant(m_variantIndex);
        }

        m_equippedHierarchy.SetActive(equipped);
        m_notEquippedHierarchy.SetActive(!equipped);
    }

    /// <summary>
    /// Set whether or not this is the currently selected item
    /// </summary>
    public void SetHighlighted(bool highlight)
    {
        m_isHighlighted = highlight;
        m_highlightButton.SetHighlighted(highlight);
        m_highlightButton.SetIsDefault(highlight);
    }

    public bool IsSelected()
    {
        return m_isHighlighted;
    }

    /// <summary>
    /// Go to the next variant index. Should only be used on this item's button
    /// </summary>
    public void CycleVariantIndex()
    {
        // Wraps around: with 3 variants, index 2 goes to 0. This needs at least one variant.
        m_variantIndex = (m_variantIndex + 1) % m_currentItem.GetNumberOfVariants();

        m_iconMaterial.mainTexture = m_currentItem.GetIconVariant(m_variantIndex);

        if (OnSelectItem != null)
        {
            // Cycling is reported as a selection so the details view shows the new variant
            // immediately.
            OnSelectItem(m_currentItem, m_variantIndex);
        }
    }

    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_markNumber = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
}
