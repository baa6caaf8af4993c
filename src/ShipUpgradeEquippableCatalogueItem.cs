/*
 * Holds an upgrade asset's tuning values for one category and turns them into display stats.
 * GetStatSprites and GetStatValues switch on the same category and return parallel arrays, so each
 * icon name pairs with the number at the same position. The other getters expose raw fields.
 * GetFullTextTitle builds a localized title with the mark number substituted. AddToCatalogue
 * registers the asset in ShipUpgradeEquippableCatalogue, keyed by its asset name.
 */
using UnityEngine;
using UnityEngine.Serialization;
using JalreFen;

[CreateAssetMenu( menuName = "Space Crew/Ship Upgrade Catalogue Item" )]
public class ShipUpgradeEquippableCatalogueItem : CatalogueScriptableObject
{
	/// <summary>
	/// Unity serializes the category as its integer value, so inserting or reordering members
	/// changes the category of existing assets.
	/// </summary>
	public enum ShipUpgradeCategoryType
	{
		HullPlating,
		ShieldGenerator,
		GravityGenerator,
		OxygenGenerator,
		Reactor,
		WeaponStationPod,
		Engine,
		Livery,
		EscapePods,
		EquipmentRackSlot,
		BaseTexture,
		LiveryText,
		MedicalBay
	}

	/// <summary>
	/// Used with the per-hop multiplier by GetRecoveryChanceAtHops and by the escape-pod stat in
	/// GetStatValues.
	/// </summary>
	[SerializeField]
	private float m_recoveryStartChance = 0.8f;

	[SerializeField]
	private float m_recoveryMultiplierPerHop = 0.75f;

	[SerializeField]
	private float m_reliability = 0.8f;

	[SerializeField]
	private float m_engineMaxSpeed = 30f;

	[SerializeField]
	private float m_rotateAcceleration = 120f;

	[SerializeField]
	private float m_evasionRateMax = 0.2f;

	[SerializeField]
	private float m_effectivenessWhenDamagedMultiplier = 0.5f;

	[SerializeField]
	private float m_radiationEmissionAmount = 1.0f;

	[SerializeField]
	private bool m_isInDemo = true;

	[SerializeField]
	private ShipUpgradeCategoryType m_category;

	[SerializeField]
	[NamedText]
	private string m_namedTextTitle;

	[SerializeField]
	[NamedText]
	private string m_namedTextDescription;

	[SerializeField]
	private int m_markNumber;

	[SerializeField]
	private int m_health;

	[SerializeField]
	private int m_reactorPowerUnits;

	[SerializeField]
	private GameObject[] m_prefabsToCreate = null;

	[SerializeField]
	private Mesh[] m_meshesToUse = null;

	[SerializeField]
	private int m_shieldHealth;

	[SerializeField]
	private float m_shieldRechargeEfficiency;

	[SerializeField]
	private Texture2D m_icon;

	[SerializeField]
	private int m_price;

	[SerializeField]
	private int m_researchUnlockThreshold = 0;

	[SerializeField]
	private WeaponDefinition[] m_weaponDefinitions = null;

	[SerializeField]
	private WeaponDefinition[] m_weaponDefinitionsCharged = null;

	[SerializeField]
	private float m_medBayCapacity;

	[SerializeField]
	private float m_medBaySpeed;

	[SerializeField]
	private int m_forceSortIndex = 0;

	/// <summary>
	/// Entries must stay in the same count and order as GetStatValues for the same category; for
	/// example, Engine's three icons pair with health, evasion and radiation resistance.
	/// </summary>
	public string[] GetStatSprites()
	{
		switch( m_category )
		{
			case ShipUpgradeCategoryType.Engine:
				return new string[]{ "Icon_ArmourHull_Med", "Icon_MovementSpeed_Med", "Icon_RadiationResist_Med" };
			case ShipUpgradeCategoryType.HullPlating:
				return new string[]{ "Icon_ArmourHull_Med" };
			case ShipUpgradeCategoryType.EscapePods:
				return new string[]{ "Icon_EscapePod_Med" };
			case ShipUpgradeCategoryType.GravityGenerator:
			case ShipUpgradeCategoryType.OxygenGenerator:
				return new string[]{ "Icon_ArmourHull_Med", "UI_StatusOverlay_InProgress_IconRepair" };
			case ShipUpgradeCategoryType.Reactor:
				return new string[]{ "Icon_ArmourHull_Med", "Icon_Reactor_Med" };
			case ShipUpgradeCategoryType.ShieldGenerator:
				return new string[]{ "Icon_ArmourHull_Med", "Icon_Shields_Med", "Icon_Replay_Med" };
			case ShipUpgradeCategoryType.MedicalBay:
				return new string[]{ "Icon_ArmourHull_Med", "Icon_Medbay_Med", "Icon_MedbayRestoreRate_Med" };
			case ShipUpgradeCategoryType.WeaponStationPod:
				// One weapon definition shows one turret icon; any other count shows two, which
				// matches the one or two DPS values in GetStatValues.
				if( m_weaponDefinitions.Length == 1 )
				{
					return new string[]{ "Icon_Turrets_Med" };
				}
				else
				{
					return new string[]{ "Icon_Turrets_Med", "Icon_Turrets_Med" };
				}
			default:
				return new string[0];
		}
	}

	public int GetForceSortIndex()
	{
		return m_forceSortIndex;
	}

	public bool IsInDemo()
	{
		return m_isInDemo;
	}

	public float GetRotateAcceleration()
	{
		return m_rotateAcceleration;
	}

	public float GetMaxSpeed()
	{
		return m_engineMaxSpeed;
	}

	public float GetDamagedEffectiveness()
	{
		return m_effectivenessWhenDamagedMultiplier;
	}

	public float GetMedBayCapacity()
	{
		return m_medBayCapacity;
	}

	public float GetMedBaySpeed()
	{
		return m_medBaySpeed;
	}

	public float GetEvasivenessMax()
	{
		return m_evasionRateMax;
	}

	public float GetRadiationEmissionAmount()
	{
		return m_radiationEmissionAmount;
	}

	public int[] GetStatValues()
	{
		switch( m_category )
		{
			case ShipUpgradeCategoryType.Engine:
				// Evasion 0.2 gives FloorToInt(20) = 20; radiation emission 1.0 gives 100 - 100 =
				// 0, and 0.25 gives 75, so lower emission shows as higher resistance.
				return new int[]{ m_health, Mathf.FloorToInt( 100f * m_evasionRateMax ), Mathf.FloorToInt( 100f - 100f * m_radiationEmissionAmount ) };
			case ShipUpgradeCategoryType.HullPlating:
				return new int[]{ m_health };
			case ShipUpgradeCategoryType.EscapePods:
				// Shows the two-hop recovery chance as a percentage: with the defaults, 0.8 * 0.75
				// * 100 = 60.
				return new int[]{ Mathf.RoundToInt( m_recoveryStartChance * m_recoveryMultiplierPerHop * 100.0f ) };
			case ShipUpgradeCategoryType.GravityGenerator:
			case ShipUpgradeCategoryType.OxygenGenerator:
				return new int[]{ m_health, Mathf.RoundToInt( m_reliability * 100.0f ) };
			case ShipUpgradeCategoryType.Reactor:
				return new int[]{ m_health, m_reactorPowerUnits };
			case ShipUpgradeCategoryType.ShieldGenerator:
				return new int[]{ m_health, m_shieldHealth, Mathf.RoundToInt( m_shieldRechargeEfficiency * 100.0f ) };
			case ShipUpgradeCategoryType.MedicalBay:
				return new int[]{ m_health, Mathf.RoundToInt( m_medBayCapacity ), Mathf.RoundToInt( m_medBaySpeed ) };
			case ShipUpgradeCategoryType.WeaponStationPod:
				// Reads the charged-or-not DPS (GetDPS(true)) of the first definition, or of the
				// first two; definitions beyond the second are not shown.
				if( m_weaponDefinitions.Length == 1 )
				{
					return new int[]{ Mathf.RoundToInt( m_weaponDefinitions[0].GetDPS( true ) ) };
				}
				else
				{
					return new int[]{ Mathf.RoundToInt( m_weaponDefinitions[0].GetDPS( true ) ), Mathf.RoundToInt( m_weaponDefinitions[1].GetDPS( true ) ) };
				}
			default:
				return new int[0];
		}
	}

	public WeaponDefinition[] GetWeaponDefinitions()
	{
		return m_weaponDefinitions;
	}

	public WeaponDefinition[] GetWeaponDefinitionsCharged()
	{
		return m_weaponDefinitionsCharged;
	}

	public int GetResearchUnlockThreshold()
	{
		return m_researchUnlockThreshold;
	}

	public virtual Texture2D GetIcon()
	{
		return m_icon;
	}

	public int GetMarkIndex()
	{
		return m_markNumber;
	}

	public ShipUpgradeCategoryType GetCategoryType()
	{
		return m_category;
	}

	public Mesh[] GetMeshes()
	{
		return m_meshesToUse;
	}

	public float GetReliability()
	{
		return m_reliability;
	}

	public GameObject[] GetPrefabs()
	{
		return m_prefabsToCreate;
	}

    /// <summary>
    /// The asset name is the key the catalogue dictionary uses, so renaming the asset changes how
    /// GetUpgradeByName finds it.
    /// </summary>
    public override string GetIdentifierName()
    {
	    return name;
    }

    /// <summary>
    /// Reused for every title request; GetFullTextTitle overwrites its value on each call before
    /// processing it.
    /// </summary>
    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_markNumberText = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();

    public ProcessedLanguageData.ProcessedString GetFullTextTitle()
    {
	    // The mark number, for example 2, becomes the substitution passed into the processed title
	    // text.
	    m_markNumberText.SetValue( m_markNumber );

	    return Singleton<LanguageCatalogue>.Instance.GetNamedText( m_namedTextTitle ).GetProcessed( m_markNumberText.GetProcessed() );
    }

	public int GetPrice()
	{
		return m_price;
	}

	public string GetDescriptionNamedText()
	{
		return m_namedTextDescription;
	}

	public string GetNamedTextTitle()
	{
		return m_namedTextTitle;
	}

    public override void AddToCatalogue()
    {
        Singleton<ShipUpgradeEquippableCatalogue>.Instance.AddItem( this );
    }

    public int GetHealth()
    {
	    return m_health;
    }

    public int GetShieldHealth()
    {
	    return m_shieldHealth;
    }

    public float GetShieldRechargeEfficiency()
    {
	    return m_shieldRechargeEfficiency;
    }

    public int GetReactorPowerUnits()
    {
	    return m_reactorPowerUnits;
    }

    /// <summary>
    /// Zero hops means certain recovery and one hop returns the start chance; after that the
    /// multiplier compounds once per extra hop, so with the defaults 3 hops give 0.8 * 0.75^2 =
    /// 0.45.
    /// </summary>
    public float GetRecoveryChanceAtHops( int hops )
    {
	    if( hops == 0 )
	    {
		    return 1.0f;
	    }
	    else if( hops == 1 )
	    {
		    return m_recoveryStartChance;
	    }
	    else
	    {
		    return m_recoveryStartChance * Mathf.Pow( m_recoveryMultiplierPerHop, hops - 1 );
	    }
    }
}
