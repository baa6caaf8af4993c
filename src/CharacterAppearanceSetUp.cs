using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Saved look of a crew member. Only the item names per trait, the eye colour and the voice index
/// are serialised; the catalogue items are looked up from those names when asked for.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class CharacterAppearanceSetUp
{
	public enum CharacterAppearanceTrait
	{
		ModelType,
		SkinColour,
		HairMesh,
		HairColour,
		FacialHairMesh,
		FacialHairColour,
		EyeVariant,
		MouthVariant
	}

	[JsonProperty]
	private Dictionary<CharacterAppearanceTrait, string> m_items = new Dictionary<CharacterAppearanceTrait, string>();

	[JsonProperty]
	private int m_eyeColour;

	[JsonProperty]
	private int m_jabberIndex;

	private Dictionary<CharacterAppearanceTrait, CharacterAppearanceCatalogueItem> m_cache = new Dictionary<CharacterAppearanceTrait, CharacterAppearanceCatalogueItem>();

	public CharacterAppearanceSetUp()
	{
	}

	/// <summary>
	/// Built from a designer template's item names.
	/// </summary>
	public CharacterAppearanceSetUp(CrewMemberDataScriptableObject template)
	{
		m_items[CharacterAppearanceTrait.ModelType] = template.m_modelType;
		m_items[CharacterAppearanceTrait.SkinColour] = template.m_skinColourItem;
		m_items[CharacterAppearanceTrait.HairMesh] = template.m_hairMeshItem;
		m_items[CharacterAppearanceTrait.HairColour] = template.m_hairColourItem;
		m_items[CharacterAppearanceTrait.FacialHairMesh] = template.m_facialHairMeshItem;
		m_items[CharacterAppearanceTrait.FacialHairColour] = template.m_facialHairColourItem;
		m_items[CharacterAppearanceTrait.EyeVariant] = template.m_eyeVariantItem;
		m_items[CharacterAppearanceTrait.MouthVariant] = template.m_mouthVariantItem;
		m_eyeColour = template.m_eyeColourIndex;
	}

	/// <summary>
	/// Starts from a random look and then takes the import-flagged items matching the Bomber Crew
	/// skin, hair and facial hair indices; a hair colour must also be valid for the skin.
	/// </summary>
	public CharacterAppearanceSetUp(BomberCrewCrewmemberData import)
	{
		GenerateRandom();
		int modelIndex = GetModelType().GetModelIndex();
		CharacterAppearanceCatalogue catalogue = JalreFen.Singleton<CharacterAppearanceCatalogue>.Instance;

		foreach (CharacterAppearanceCatalogueItem item in catalogue.GetItemsApplicableForModel(CharacterAppearanceCatalogueItem.CharacterAppearanceType.SkinColour, modelIndex))
		{
			if (item.IsBomberCrewImport() && item.IsBomberCrewImportFor(import.GetSkinToneIndex()))
			{
				SetItem(CharacterAppearanceTrait.SkinColour, item);
				break;
			}
		}
		foreach (CharacterAppearanceCatalogueItem item in catalogue.GetItemsApplicableForModel(CharacterAppearanceCatalogueItem.CharacterAppearanceType.HairModelType, modelIndex))
		{
			if (item.IsBomberCrewImport() && item.IsBomberCrewImportFor(import.GetHairStyleIndex()))
			{
				SetItem(CharacterAppearanceTrait.HairMesh, item);
				break;
			}
		}
		foreach (CharacterAppearanceCatalogueItem item in catalogue.GetItemsApplicableForModel(CharacterAppearanceCatalogueItem.CharacterAppearanceType.FacialHair, modelIndex))
		{
			if (item.IsBomberCrewImport() && item.IsBomberCrewImportFor(import.GetFacialHairIndex()))
			{
				SetItem(CharacterAppearanceTrait.FacialHairMesh, item);
				break;
			}
		}
		foreach (CharacterAppearanceCatalogueItem item in catalogue.GetItemsApplicableForModel(CharacterAppearanceCatalogueItem.CharacterAppearanceType.HairColour, modelIndex))
		{
			CharacterAppearanceCatalogueItemHairColour hairColour = (CharacterAppearanceCatalogueItemHairColour)item;
			if (hairColour.IsBomberCrewImport() && hairColour.IsValidForSkin(import.GetSkinToneIndex(), import.GetHairColourIndex()))
			{
				SetItem(CharacterAppearanceTrait.HairColour, item);
				SetItem(CharacterAppearanceTrait.FacialHairColour, item);
				break;
			}
		}
	}

	public CharacterAppearanceSetUp Clone()
	{
		CharacterAppearanceSetUp copy = new CharacterAppearanceSetUp();
		foreach (KeyValuePair<CharacterAppearanceTrait, string> pair in m_items)
		{
			copy.m_items[pair.Key] = pair.Value;
		}
		copy.m_eyeColour = m_eyeColour;
		copy.m_jabberIndex = m_jabberIndex;
		return copy;
	}

	/// <summary>
	/// The same seed always gives the same look; the global random state is restored afterwards.
	/// </summary>
	public void GenerateRandom(int seed)
	{
		Random.State previous = Random.state;
		Random.InitState(seed);
		GenerateRandom();
		Random.state = previous;
	}

	/// <summary>
	/// Picks the model first, then every other trait from the items allowed for that model, by
	/// their random weightings. Facial hair usually shares the hair colour, with the hair colour's
	/// chance of one of its linked colours instead.
	/// </summary>
	public void GenerateRandom()
	{
		CharacterAppearanceCatalogue catalogue = JalreFen.Singleton<CharacterAppearanceCatalogue>.Instance;
		SetItem(CharacterAppearanceTrait.ModelType, RandomWeighting.GetRandomFromSet(catalogue.GetItemsFor(CharacterAppearanceCatalogueItem.CharacterAppearanceType.BaseModelType)));
		int modelIndex = GetModelType().GetModelIndex();

		SetItem(CharacterAppearanceTrait.SkinColour, RandomWeighting.GetRandomFromSet(catalogue.GetItemsApplicableForModel(CharacterAppearanceCatalogueItem.CharacterAppearanceType.SkinColour, modelIndex)));
		SetItem(CharacterAppearanceTrait.HairMesh, RandomWeighting.GetRandomFromSet(catalogue.GetItemsApplicableForModel(CharacterAppearanceCatalogueItem.CharacterAppearanceType.HairModelType, modelIndex)));
		SetItem(CharacterAppearanceTrait.FacialHairMesh, RandomWeighting.GetRandomFromSet(catalogue.GetItemsApplicableForModel(CharacterAppearanceCatalogueItem.CharacterAppearanceType.FacialHair, modelIndex)));
		SetItem(CharacterAppearanceTrait.EyeVariant, RandomWeighting.GetRandomFromSet(catalogue.GetItemsApplicableForModel(CharacterAppearanceCatalogueItem.CharacterAppearanceType.EyeVariant, modelIndex)));
		SetItem(CharacterAppearanceTrait.MouthVariant, RandomWeighting.GetRandomFromSet(catalogue.GetItemsApplicableForModel(CharacterAppearanceCatalogueItem.CharacterAppearanceType.MouthVariant, modelIndex)));

		// Hair colours are limited to the lookup indices the skin allows, when it lists any.
		List<CharacterAppearanceCatalogueItem> hairColours = catalogue.GetItemsApplicableForModel(CharacterAppearanceCatalogueItem.CharacterAppearanceType.HairColour, modelIndex);
		int[] allowedLookups = GetSkinColour().GetPotentialHairColoursLookup();
		List<CharacterAppearanceCatalogueItem> allowedHairColours = new List<CharacterAppearanceCatalogueItem>();
		foreach (CharacterAppearanceCatalogueItem item in hairColours)
		{
			if (allowedLookups == null || allowedLookups.Length == 0 || System.Array.IndexOf(allowedLookups, ((CharacterAppearanceCatalogueItemHairColour)item).GetHairColourLookupIndex()) >= 0)
			{
				allowedHairColours.Add(item);
			}
		}
		if (allowedHairColours.Count == 0)
		{
			allowedHairColours = hairColours;
		}
		CharacterAppearanceCatalogueItemHairColour hairColour = (CharacterAppearanceCatalogueItemHairColour)RandomWeighting.GetRandomFromSet(allowedHairColours);
		SetItem(CharacterAppearanceTrait.HairColour, hairColour);

		CharacterAppearanceCatalogueItem facialHairColour = hairColour;
		int[] linked = hairColour.GetLinkedFacialHairColours();
		if (linked != null && linked.Length > 0 && Random.value < hairColour.GetChanceOfOtherFacialHairColour())
		{
			int lookup = linked[Random.Range(0, linked.Length)];
			foreach (CharacterAppearanceCatalogueItem item in hairColours)
			{
				if (((CharacterAppearanceCatalogueItemHairColour)item).GetHairColourLookupIndex() == lookup)
				{
					facialHairColour = item;
					break;
				}
			}
		}
		SetItem(CharacterAppearanceTrait.FacialHairColour, facialHairColour);

		int eyeColours = GetEyeVariant().GetNumColourVariants();
		m_eyeColour = eyeColours > 0 ? Random.Range(0, eyeColours) : 0;
		int jabbers = GetModelType().GetMaxJabbers();
		m_jabberIndex = jabbers > 0 ? Random.Range(0, jabbers) : 0;
	}

	private static CharacterAppearanceCatalogueItem.CharacterAppearanceType GetTypeForTrait(CharacterAppearanceTrait trait)
	{
		switch (trait)
		{
			case CharacterAppearanceTrait.SkinColour:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.SkinColour;
			case CharacterAppearanceTrait.HairMesh:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.HairModelType;
			case CharacterAppearanceTrait.HairColour:
			case CharacterAppearanceTrait.FacialHairColour:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.HairColour;
			case CharacterAppearanceTrait.FacialHairMesh:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.FacialHair;
			case CharacterAppearanceTrait.EyeVariant:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.EyeVariant;
			case CharacterAppearanceTrait.MouthVariant:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.MouthVariant;
			default:
				return CharacterAppearanceCatalogueItem.CharacterAppearanceType.BaseModelType;
		}
	}

	/// <summary>
	/// The catalogue item for the trait, or null when none is set or the name is unknown.
	/// </summary>
	public CharacterAppearanceCatalogueItem GetItem(CharacterAppearanceTrait trait)
	{
		CharacterAppearanceCatalogueItem item;
		if (m_cache.TryGetValue(trait, out item) && item != null)
		{
			return item;
		}
		string itemName;
		if (!m_items.TryGetValue(trait, out itemName) || itemName == null)
		{
			return null;
		}
		item = JalreFen.Singleton<CharacterAppearanceCatalogue>.Instance.GetItemByNameAndType(GetTypeForTrait(trait), itemName);
		m_cache[trait] = item;
		return item;
	}

	public void SetItem(CharacterAppearanceTrait trait, CharacterAppearanceCatalogueItem item)
	{
		m_items[trait] = item != null ? item.GetIdentifierName() : null;
		m_cache[trait] = item;
	}

	public CharacterAppearanceCatalogueItemModelType GetModelType()
	{
		return (CharacterAppearanceCatalogueItemModelType)GetItem(CharacterAppearanceTrait.ModelType);
	}

	public CharacterAppearanceCatalogueItemSkin GetSkinColour()
	{
		return (CharacterAppearanceCatalogueItemSkin)GetItem(CharacterAppearanceTrait.SkinColour);
	}

	public CharacterAppearanceCatalogueItemHairMesh GetHairMesh()
	{
		return (CharacterAppearanceCatalogueItemHairMesh)GetItem(CharacterAppearanceTrait.HairMesh);
	}

	public CharacterAppearanceCatalogueItemHairColour GetHairColour()
	{
		return (CharacterAppearanceCatalogueItemHairColour)GetItem(CharacterAppearanceTrait.HairColour);
	}

	public CharacterAppearanceCatalogueItemHairMesh GetFacialHairMesh()
	{
		return (CharacterAppearanceCatalogueItemHairMesh)GetItem(CharacterAppearanceTrait.FacialHairMesh);
	}

	public CharacterAppearanceCatalogueItemHairColour GetFacialHairColour()
	{
		return (CharacterAppearanceCatalogueItemHairColour)GetItem(CharacterAppearanceTrait.FacialHairColour);
	}

	public CharacterAppearanceCatalogueItemEyeVariant GetEyeVariant()
	{
		return (CharacterAppearanceCatalogueItemEyeVariant)GetItem(CharacterAppearanceTrait.EyeVariant);
	}

	public CharacterAppearanceCatalogueItemMouthVariant GetMouthVariant()
	{
		return (CharacterAppearanceCatalogueItemMouthVariant)GetItem(CharacterAppearanceTrait.MouthVariant);
	}

	public int GetEyeColour()
	{
		return m_eyeColour;
	}

	public void SetEyeColour(int eyeColour)
	{
		m_eyeColour = eyeColour;
	}

	public string GetJabberEvent()
	{
		return GetModelType().GetJabberEvent(m_jabberIndex);
	}

	public string GetYelpEvent()
	{
		return GetModelType().GetYelpEvent(m_jabberIndex);
	}
}
