/*
 * Asset that describes a game mode: the roles and equipment presets for the starting crew, the
 * starting credits, research and news, the ship prefab and upgrade specifications, difficulty
 * settings, campaign data and research reward multipliers. When it is added to the catalogue it
 * registers itself with CurrentGameState under its asset name, which is the key CurrentGameState
 * uses to find it.
 */
using UnityEngine;

[CreateAssetMenu(menuName ="Space Crew/Game Mode")]
public class GameMode : CatalogueScriptableObject
{
	[SerializeField]
	private CrewRoleTypeData[] m_roleRequirements;
	[SerializeField]
	private int m_startingCredits;
	[SerializeField]
	private int m_startingResearch;
	[SerializeField]
	private CampaignData m_campaignData;
	[SerializeField]
	private GameObject m_shipPrefab;
	[SerializeField]
	private ShipUpgradeSpecification m_shipUpgradeSpecification;
	[SerializeField]
	private GameDifficultySettings m_difficultySettings;
	[SerializeField]
	private TVStudioCatalogueItem[] m_startingNewsItems;
	[SerializeField]
	private int m_startingCrewLevel0Based;
	[SerializeField]
	private ShipUpgradeSpecification m_startingShipUpgradeExtra;
	[SerializeField]
	private CrewEquipmentCataloguePreset[] m_startingCrewPresets;
	/// <summary>
	/// Multipliers indexed by the timesPlayed count; the last entry applies to every count beyond
	/// the end of the array.
	/// </summary>
	[SerializeField]
	private float[] m_researchRewardMultiplier = new float[] { 1f, 0.5f, 0.25f, 0.1f, 0.0f };

	public CrewEquipmentCataloguePreset[] GetStartingPresets()
	{
		return m_startingCrewPresets;
	}

	public int GetStartingCrewLevel0Based()
	{
		return m_startingCrewLevel0Based;
	}

	public TVStudioCatalogueItem[] GetStartingNewsItems()
	{
		return m_startingNewsItems;
	}

	public GameDifficultySettings GetDifficultySettings()
	{
		return m_difficultySettings;
	}

	public override string GetIdentifierName()
	{
		return name;
	}

	public override void AddToCatalogue()
	{
		CurrentGameState.Instance.AddGameMode(this);
	}

	public float GetResearchMultiplier(int timesPlayed)
	{
		// Clamps the index to the last entry: with five entries, a timesPlayed of 7 reads index 4
		// and returns 0 with the default values.
		return m_researchRewardMultiplier[Mathf.Min(timesPlayed, m_researchRewardMultiplier.Length - 1)];
	}

	public ShipUpgradeSpecification GetUpgradeSpecification()
	{
		return m_shipUpgradeSpecification;
	}

	public ShipUpgradeSpecification GetUpgradeSpecificationExtra()
	{
		return m_startingShipUpgradeExtra;
	}

	public GameObject GetShipPrefab()
	{
		return m_shipPrefab;
	}

	public int GetStartingCredits()
	{
		return m_startingCredits;
	}

	public int GetStartingResearch()
	{
		return m_startingResearch;
	}

	public CampaignData GetCampaignData()
	{
		return m_campaignData;
	}

	public CrewRoleTypeData[] GetRequiredRoles()
	{
		return m_roleRequirements;
	}
}
