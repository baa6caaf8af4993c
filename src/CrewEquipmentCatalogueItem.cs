/*
 * Defines an editor-created asset for one piece of crew equipment: its slot type, stats, meshes,
 * textures, icons, price, research requirement and demo flag. AddToCatalogue files the asset in
 * CrewEquipmentCatalogue under its equipment type. The asset's object name is its identifier,
 * which the catalogue and saved setups use to find it again. Variants are parallel texture and
 * icon arrays that are read by index.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Crew Equipment/Item")]
public class CrewEquipmentCatalogueItem : CatalogueScriptableObject
{

    public bool ShouldHideHairMesh()
    {
        return m_hideHairMesh;
    }

    public bool IsInDemo()
    {
        return m_isInDemo;
    }

    /// <summary>
    /// The serialized flag is inverted, so its default of false means the item can store extras.
    /// </summary>
    public bool GetCanStoreExtras()
    {
        return !m_canNotStoreExtras;
    }

    public bool OverrideBodyMesh()
    {
        return m_swapBodyMesh;
    }

    /// <summary>
    /// The mesh array is indexed directly by model type index. An index past the array's end
    /// throws.
    /// </summary>
    public Mesh GetOverriddenMesh(int modelTypeIndex)
    {
        return m_swapBodyMeshes[modelTypeIndex];
    }

    public bool IsDefaultItem()
    {
        return m_isDefaultItem;
    }

    public int GetResearchUnlock()
    {
        return m_researchUnlockRequirement;
    }

    public bool IsNoneItem()
    {
        return m_isNoneItem;
    }

    public int GetMarkIndex()
    {
        return m_markIndex;
    }

    public string[] GetPropertySprites()
    {
        return m_propertySpriteNames;
    }

    public string GetNamedTextTitle()
    {
        return m_namedTextTitle;
    }

    public string GetNamedTextDescription()
    {
        return m_namedTextDescription;
    }

    public float GetRepairSpeedBoost()
    {
        return m_repairSpeedBoost;
    }

    public bool ProvidesGravity()
    {
        return m_providesGravity;
    }

    public int GetPrice()
    {
        return m_price;
    }

    public Texture2D GetIcon()
    {
        return m_icon;
    }

    public void SetIcon(Texture2D iconTexture)
    {
        m_icon = iconTexture;
    }

    /// <summary>
    /// ToArray copies the list, so later edits to the caller's list don't change the stored icons.
    /// </summary>
    public void SetIconMultiple(List<Texture2D> iconTextureList)
    {
        m_iconMultiple = iconTextureList.ToArray();
    }

    public enum CrewEquipmentType
    {
        Clothing,
        Headgear,
        Boots,
        Gloves,
        HolsterItem,
    }

    /// <summary>
    /// This value decides which of the catalogue's per-type lists the item joins.
    /// </summary>
    [SerializeField] private CrewEquipmentType m_equipmentType;
    [SerializeField] private bool m_isNoneItem;
    [SerializeField] private bool m_isDefaultItem;
    [SerializeField, NamedText] private string m_namedTextTitle;
    [SerializeField, NamedText] private string m_namedTextDescription;
    [SerializeField] private int m_markIndex;
    [SerializeField] private int m_sortHint;
    [SerializeField] private int m_armorValue;
    [SerializeField] private int m_radiationResistanceValue;
    [SerializeField] private int m_vacuumResistanceValue;
    [SerializeField] private float m_speedBoostValue;
    [SerializeField] private Texture2D m_icon;
    [SerializeField] private Texture2D[] m_iconMultiple;
    [SerializeField] private int m_price;
    [SerializeField] private Texture2D m_texture;
    [SerializeField] private Texture2D[] m_textureMultiple;
    [SerializeField] private bool m_swapBodyMesh;
    [SerializeField] private Mesh[] m_swapBodyMeshes;
    [SerializeField] private bool m_hideHairMesh;
    [SerializeField] private Mesh m_mesh;
    [SerializeField] private bool m_providesGravity;
    [SerializeField] private float m_repairSpeedBoost;
    [SerializeField] private string[] m_propertySpriteNames;
    [SerializeField] private int m_researchUnlockRequirement;
    [SerializeField] private CrewEquipmentHolsterItemDetails m_holsterItemDetails;
    [SerializeField] private bool m_canNotStoreExtras;
    [SerializeField]
    private bool m_isInDemo;

    public override void AddToCatalogue()
    {
        CrewEquipmentCatalogue.Instance.AddItem(this);
    }

    /// <summary>
    /// Returns the Unity object name, which is the key matched by the catalogue's GetByName and
    /// GetByNameAndType.
    /// </summary>
    public override string GetIdentifierName()
    {
        return name;
    }

    public CrewEquipmentType GetCrewEquipmentType()
    {
        return m_equipmentType;
    }

    public float GetSpeedBoost()
    {
        return m_speedBoostValue;
    }

    /// <summary>
    /// The fraction is scaled and rounded to a whole percent. For example, 0.15 gives 15.
    /// </summary>
    public int GetSpeedBoostPercent()
    {
        return Mathf.RoundToInt(m_speedBoostValue * 100f);
    }		

	public int GetArmorValue()
	{
		return m_armorValue;
	}

	public int GetRadiationResistanceValue()
	{
		return m_radiationResistanceValue;
	}

	public int GetVacuumResistanceValue()
	{
		return m_vacuumResistanceValue;
	}

	public Mesh GetMesh()
	{
		return m_mesh;
	}

	/// <summary>
	/// Returns true when the texture array has at least one entry.
	/// </summary>
	public bool GetHasMultipleTextures()
	{
		bool hasMultiple = false;
		if (m_textureMultiple.Length != 0)
		{
			hasMultiple = true;
		}
		return hasMultiple;
	}

	public Texture2D GetTexture()
	{
		return m_texture;
	}

	public Texture2D[] GetTextureMultiple()
	{
		return m_textureMultiple;
	}

    public CrewEquipmentHolsterItemDetails GetHolsterItemDetails()
    {
        return m_holsterItemDetails;
    }

	/// <summary>
	/// Returns the texture array's length when either variant array has entries, and 0 otherwise.
	/// For example, three textures and three icons give 3, and two empty arrays give 0.
	/// </summary>
	public int GetNumberOfVariants()
	{
		if((m_textureMultiple != null && m_textureMultiple.Length > 0) || (m_iconMultiple != null && m_iconMultiple.Length > 0))
		{
			return m_textureMultiple.Length;
		}
		return 0;
	}

	/// <summary>
	/// The variant index goes straight into the array, so it must be less than GetNumberOfVariants.
	/// </summary>
	public Texture2D GetTextureVariant(int i)
	{
		return m_textureMultiple[i];
	}

	public Texture2D GetIconVariant(int i)
	{
		return m_iconMultiple[i];
	}
}
