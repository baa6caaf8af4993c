/*
 * Defines an editor-created preset that names a set of catalogue items, each paired with a chosen
 * variant index, together with its own icon and localised title and description keys.
 * AddToCatalogue adds it to CrewEquipmentCatalogue's preset list. The research and demo queries
 * combine the values of all its items.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Crew Equipment/Crew Equipment Preset")]
public class CrewEquipmentCataloguePreset : CatalogueScriptableObject
{
	/// <summary>
	/// Links one catalogue item to the index of the texture and icon variant used for it.
	/// </summary>
	[Serializable]
	public class PresetItemVariantPair
	{
		public CrewEquipmentCatalogueItem m_item;
		public int m_variantIndex;
	}

    public int GetResearchUnlock()
    {
        // Takes the highest requirement among the items. For example, items needing 2 and 5 give
        // 5, and an empty preset gives 0.
        int result = 0;
        foreach(PresetItemVariantPair pair in m_presetItems)
        {
            result = Mathf.Max(result, pair.m_item.GetResearchUnlock());
        }
        return result;
    }

    public bool IsInDemo()
    {
        // Starts at true, so an empty preset counts as in the demo, and any single non-demo item
        // makes the result false.
        bool result = true;
        foreach (PresetItemVariantPair pair in m_presetItems)
        {
            result &= pair.m_item.IsInDemo();
        }
        return result;
    }

    public PresetItemVariantPair[] GetAllPresetItems()
    {
        return m_presetItems;
    }

    public override void AddToCatalogue()
    {
        CrewEquipmentCatalogue.Instance.AddItem(this);
    }

    public override string GetIdentifierName()
    {
        return name;
    }

    public Texture2D GetIcon()
    {
        return m_icon;
    }

    public ProcessedLanguageData.ProcessedString GetNameTitle()
    {
        // The key is looked up through LanguageCatalogue on every call, so the text follows the
        // current language.
        return LanguageCatalogue.Instance.GetNamedText(m_namedTextTitle).GetProcessed();
    }

    public ProcessedLanguageData.ProcessedString GetDescription()
    {
        return LanguageCatalogue.Instance.GetNamedText(m_namedTextDescription).GetProcessed();
    }

    [SerializeField]
    private PresetItemVariantPair[] m_presetItems;
    [SerializeField]
    private Texture2D m_icon;
    [SerializeField, NamedText()]
    private string m_namedTextTitle;
    [SerializeField, NamedText()]
    private string m_namedTextDescription;
}
