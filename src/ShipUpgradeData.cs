/*
 * Holds one ship's loadout as JSON-serialisable data: a map from slot reference to catalogue item
 * name, per-slot string extra info such as colours and flip, the ship name and statistics. Only
 * the JsonProperty fields are persisted. GetUpgrade looks each item up in the catalogue by name on
 * every call. Every mutator sets two dirty flags, and GetLiveryTexture and GetPhoto regenerate
 * their pooled images only when a flag is set or no image is pooled yet. SetUpNewOrPatch fills
 * missing or unknown slots from the game mode's specification, and SetNewLiverySettings and
 * ApplyOverlay randomise or upgrade that loadout.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
public class ShipUpgradeData
{
	// Token: 0x0600D235 RID: 53813 RVA: 0x0003A445 File Offset: 0x00038845
	public ShipUpgradeData()
	{
	}

	// Token: 0x0600D236 RID: 53814 RVA: 0x0003A470 File Offset: 0x00038870
	public ShipUpgradeData(ShipUpgradeData copy)
	{
		// The outer maps and each slot's inner map are built fresh entry by entry, so later edits
		// to the copy leave the source's maps alone. Statistics are not copied; the copy keeps the
		// new instance from the field initialiser.
		foreach (KeyValuePair<string, string> slotEntry in copy.m_shipUpgradeSlots)
		{
			this.m_shipUpgradeSlots[slotEntry.Key] = slotEntry.Value;
		}
		foreach (KeyValuePair<string, Dictionary<string, string>> slotExtraData in copy.m_shipUpgradeExtraData)
		{
			Dictionary<string, string> extraDataCopy = new Dictionary<string, string>();
			this.m_shipUpgradeExtraData[slotExtraData.Key] = extraDataCopy;
			foreach (KeyValuePair<string, string> extraEntry in slotExtraData.Value)
			{
				extraDataCopy[extraEntry.Key] = extraEntry.Value;
			}
		}
		this.m_shipName = copy.m_shipName;
	}

	// Token: 0x0600D238 RID: 53816 RVA: 0x0003A57C File Offset: 0x0003897C
	public void RefreshPhotos()
	{
		// Makes sure both pooled images exist and are current, at full livery scale; the returned
		// textures are not needed here.
		this.GetLiveryTexture(1f);
		this.GetPhoto();
	}

	// Token: 0x0600D239 RID: 53817 RVA: 0x0003A58E File Offset: 0x0003898E
	public PlayerShipStatistics GetShipStatistics()
	{
		// Never returns null, because a missing instance is created on demand.
		if (this.m_shipStatistics == null)
		{
			this.m_shipStatistics = new PlayerShipStatistics();
		}
		return this.m_shipStatistics;
	}

	// Token: 0x0600D23A RID: 53818 RVA: 0x0003A5A9 File Offset: 0x000389A9
	public ShipUpgradeData.ShipLiveryWrapper GetLiveryWrapper()
	{
		if (this.m_shipLiveryWrapper == null)
		{
			this.m_shipLiveryWrapper = new ShipUpgradeData.ShipLiveryWrapper();
		}
		return this.m_shipLiveryWrapper;
	}

	// Token: 0x0600D23B RID: 53819 RVA: 0x0003A5C4 File Offset: 0x000389C4
	public JalreFen.TexturePool.ActiveTexture GetLiveryTexture(float scale)
	{
		if (this.m_shipLiveryWrapper == null)
		{
			this.m_shipLiveryWrapper = new ShipUpgradeData.ShipLiveryWrapper();
		}
		// The livery image is pooled against the wrapper object and the photo against this object
		// itself, so the two are cached separately. The flag is cleared before the update call.
		if (JalreFen.Singleton<JalreFen.TexturePool>.Instance.GetAssociatedTexture(this.m_shipLiveryWrapper) == null || this.m_requiresLiveryRefresh)
		{
			this.m_requiresLiveryRefresh = false;
			JalreFen.Singleton<ShipLiveryPhotobooth>.Instance.UpdateTextureFor(this, scale);
		}
		return JalreFen.Singleton<JalreFen.TexturePool>.Instance.GetAssociatedTexture(this.m_shipLiveryWrapper);
	}

	// Token: 0x0600D23C RID: 53820 RVA: 0x0003A624 File Offset: 0x00038A24
	public JalreFen.TexturePool.ActiveTexture GetPhoto()
	{
		if (JalreFen.Singleton<JalreFen.TexturePool>.Instance.GetAssociatedTexture(this) == null || this.m_requiresPhotoRefresh)
		{
			this.m_requiresPhotoRefresh = false;
			JalreFen.Singleton<ShipPhotoBooth>.Instance.UpdateFor(this);
		}
		return JalreFen.Singleton<JalreFen.TexturePool>.Instance.GetAssociatedTexture(this);
	}

	// Token: 0x0600D23D RID: 53821 RVA: 0x0003A66C File Offset: 0x00038A6C
	public ProcessedLanguageData.ProcessedString GetShipName()
	{
		// The name object is not serialised, so after loading it is rebuilt from the stored name
		// the first time it is asked for.
		if (this.m_shipNameLang == null)
		{
			this.SetShipName(this.m_shipName);
		}
		return this.m_shipNameLang;
	}

	// Token: 0x0600D23E RID: 53822 RVA: 0x003ECBC0 File Offset: 0x003EAFC0
	public void SetShipName(string shipName)
	{
		// A null or empty name falls back to the default player ship name text.
		if (string.IsNullOrEmpty(shipName))
		{
			shipName = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("playership_default_name_0").GetProcessed().GetString();
		}
		this.m_shipName = shipName;
		this.m_shipNameLang = new ProcessedLanguageData.ProcessedString(shipName);
		this.m_requiresLiveryRefresh = true;
		this.m_requiresPhotoRefresh = true;
	}

	// Token: 0x0600D23F RID: 53823 RVA: 0x003ECC14 File Offset: 0x003EB014
	public void SetShipNameNew(string shipName)
	{
		SaveData data = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();
		int numberOfTimesInitialShipNameUsed = data.GetNumberOfTimesInitialShipNameUsed(shipName);
		data.AddInitialShipName(shipName);
		// The count is read before this use is recorded. The first use of a name therefore gets no
		// suffix, the second gets " I" or " 1", and the third gets " II" or " 2". Counts above
		// 1000 leave the name unchanged.
		if (numberOfTimesInitialShipNameUsed > 0 && numberOfTimesInitialShipNameUsed <= 1000)
		{
			if (JalreFen.Singleton<LanguageCatalogue>.Instance.GetCurrentLanguageData().m_allowRomanNumerals)
			{
				string romanNumeral = Roman.To(numberOfTimesInitialShipNameUsed);
				shipName = string.Format("{0} {1}", shipName, romanNumeral);
			}
			else
			{
				shipName = string.Format("{0} {1}", shipName, numberOfTimesInitialShipNameUsed);
			}
		}
		this.m_shipName = shipName;
		this.m_shipNameLang = new ProcessedLanguageData.ProcessedString(shipName);
		this.m_requiresLiveryRefresh = true;
		this.m_requiresPhotoRefresh = true;
	}

	// Token: 0x0600D240 RID: 53824 RVA: 0x003ECC97 File Offset: 0x003EB097
	public void SetUpgrade(string slotReference, ShipUpgradeEquippableCatalogueItem item, bool defaultFlip = false)
	{
		// Replaces any item already in the slot. The item must not be null, because its identifier
		// is read here.
		this.m_shipUpgradeSlots[slotReference] = item.GetIdentifierName();
		this.m_requiresLiveryRefresh = true;
		this.m_requiresPhotoRefresh = true;
		// Only livery items get a "Flip" entry; for other items the method stops once the dirty
		// flags are set.
		if (item.GetCategoryType() != ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.Livery)
		{
			return;
		}
		if (defaultFlip)
		{
			// Stores the item's art flip enum as its integer in text. Without defaultFlip, the
			// slot's flip is reset to "0".
			this.SetExtraInfo(slotReference, "Flip", ((int)((ShipUpgradeEquippableLiveryCatalogueItem)item).GetArtFlipType()).ToString());
			return;
		}
		this.SetExtraInfo(slotReference, "Flip", 0.ToString());
	}

	// Token: 0x0600D241 RID: 53825 RVA: 0x003ECCD8 File Offset: 0x003EB0D8
	public void ApplyOverlay(ShipUpgradeSpecification sus)
	{
		// Installs every slot's default item, overwriting whatever is fitted.
		foreach (ShipUpgradeSpecification.ShipSlotSpecification shipSlotSpecification in sus.GetAllSlots())
		{
			this.SetUpgrade(shipSlotSpecification.m_slotReferenceName, shipSlotSpecification.GetDefaultItem(), shipSlotSpecification.m_defaultFlipSlot);
		}
	}

	// Token: 0x0600D242 RID: 53826 RVA: 0x003ECD34 File Offset: 0x003EB134
	public void ApplyOverlay(ShipUpgradeSpecification sus, int maxValue, float mulitplier, float minReplacementValue, int currentCredits)
	{
		int num = 0;
		List<ShipUpgradeEquippableCatalogueItem> list = new List<ShipUpgradeEquippableCatalogueItem>();
		List<string> list2 = new List<string>();
		foreach (ShipUpgradeSpecification.ShipSlotSpecification shipSlotSpecification in sus.GetAllSlots())
		{
			if (shipSlotSpecification.GetDefaultItem() != null)
			{
				list.Add(shipSlotSpecification.GetDefaultItem());
				list2.Add(shipSlotSpecification.m_slotReferenceName);
				num += shipSlotSpecification.GetDefaultItem().GetPrice();
			}
		}
		// The target is the scaled maxValue, raised to the default total times minReplacementValue
		// minus currentCredits if that is higher. Each round fits the slot whose price gain
		// (default price minus fitted price) is largest while keeping the value strictly below the
		// target. For example: maxValue 1000 × 1.5 gives 1500, and 2000 × 0.5 - 200 gives 800, so
		// the target is 1500. With a value of 600 and gains of 700, 500 and 300, the 700 is fitted
		// for a total of 1300. After that, 1800 and 1600 both reach the target, so the loop stops.
		int num2 = this.GetCurrentValue();
		maxValue = Mathf.RoundToInt((float)maxValue * mulitplier);
		int num3 = Mathf.RoundToInt((float)num * minReplacementValue) - currentCredits;
		if (maxValue < num3)
		{
			maxValue = num3;
		}
		while (num2 < maxValue && list.Count > 0)
		{
			int num4 = -1;
			int num5 = int.MinValue;
			for (int j = 0; j < list.Count; j++)
			{
				int num6 = list[j].GetPrice();
				ShipUpgradeEquippableCatalogueItem upgrade = this.GetUpgrade(list2[j]);
				if (upgrade != null)
				{
					num6 -= upgrade.GetPrice();
				}
				// Because num5 starts at int.MinValue, a negative gain (a default cheaper than the
				// fitted item) can still be chosen, which lowers the value.
				if (num2 + num6 < maxValue && num6 > num5)
				{
					num4 = j;
					num5 = num6;
				}
			}
			if (num4 == -1)
			{
				break;
			}
			this.SetUpgrade(list2[num4], list[num4], false);
			num2 += num5;
			list2.RemoveAt(num4);
			list.RemoveAt(num4);
		}
	}

	// Token: 0x0600D243 RID: 53827 RVA: 0x003ECE65 File Offset: 0x003EB265
	public int GetCurrentValue()
	{
		// Slots whose stored name no longer resolves in the catalogue add nothing to the total.
		int totalValue = 0;
		foreach (string key in this.m_shipUpgradeSlots.Keys)
		{
			ShipUpgradeEquippableCatalogueItem upgrade = this.GetUpgrade(key);
			if (upgrade != null)
			{
				totalValue += upgrade.GetPrice();
			}
		}
		return totalValue;
	}

	// Token: 0x0600D244 RID: 53828 RVA: 0x003ECE68 File Offset: 0x003EB268
	public void SetNewLiverySettings(bool isNPC)
	{
		ShipUpgradeSpecification upgradeSpecification = JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetUpgradeSpecification();
		// Each group's items line up by position with its slot references, so items[j] goes into
		// m_slotReferences[j]. The specification decides whether each slot takes the item's
		// default flip.
		foreach (ShipUpgradeSpecification.RandomLiverySetGroup randomLiverySetGroup in upgradeSpecification.GetLiverySetGroups(1, 2, 3, false))
		{
			ShipUpgradeEquippableCatalogueItem[] items = randomLiverySetGroup.GetItems();
			for (int j = 0; j < items.Length; j++)
			{
				this.SetUpgrade(randomLiverySetGroup.m_slotReferences[j], items[j], upgradeSpecification.IsFlipSlot(randomLiverySetGroup.m_slotReferences[j]));
			}
		}
		foreach (ShipUpgradeSpecification.RandomLiverySetGroup randomLiverySetGroup in upgradeSpecification.GetLiverySetGroups(0, 2, 2, true))
		{
			ShipUpgradeEquippableCatalogueItem[] items = randomLiverySetGroup.GetItems();
			for (int k = 0; k < items.Length; k++)
			{
				this.SetUpgrade(randomLiverySetGroup.m_slotReferences[k], items[k], upgradeSpecification.IsFlipSlot(randomLiverySetGroup.m_slotReferences[k]));
			}
		}
		List<ShipUpgradeLiveryBaseTextureColourGroup> allColours = JalreFen.Singleton<ShipUpgradeEquippableCatalogue>.Instance.GetAllColours();
		// NPCs always take the last colour group and players get a random one; with eight groups,
		// an NPC gets index 7.
		int colourIndex = (!isNPC) ? UnityEngine.Random.Range(0, allColours.Count) : (allColours.Count - 1);
		// The base texture keeps the chosen index as text, and all four text slots get that
		// group's default text colour in "#RRGGBB" form.
		this.SetExtraInfo("BaseTexture", "ColorSelection", colourIndex.ToString());
		Color defaultTextColor = allColours[colourIndex].GetDefaultTextColor();
		this.SetExtraInfo("MainText", "Color1", "#" + ColorUtility.ToHtmlStringRGB(defaultTextColor));
		this.SetExtraInfo("ExtraText01", "Color1", "#" + ColorUtility.ToHtmlStringRGB(defaultTextColor));
		this.SetExtraInfo("ExtraText02", "Color1", "#" + ColorUtility.ToHtmlStringRGB(defaultTextColor));
		this.SetExtraInfo("ExtraText03", "Color1", "#" + ColorUtility.ToHtmlStringRGB(defaultTextColor));
	}

	// Token: 0x0600D245 RID: 53829 RVA: 0x003ED034 File Offset: 0x003EB434
	public void SetUpNewOrPatch()
	{
		if (this.m_shipUpgradeSlots == null)
		{
			this.m_shipUpgradeSlots = new Dictionary<string, string>();
		}
		ShipUpgradeSpecification upgradeSpecification = JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetUpgradeSpecification();
		if (string.IsNullOrEmpty(this.m_shipName))
		{
			this.SetShipName(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(upgradeSpecification.GetRandomShipName()).GetProcessed().GetString());
		}
		// A slot that holds a known item is left alone. An absent slot gets its default item plus
		// the specification's default extra info. A slot naming an item the catalogue no longer
		// has is reset to its default item only, and its old extra info stays.
		foreach (ShipUpgradeSpecification.ShipSlotSpecification shipSlotSpecification in upgradeSpecification.GetAllSlots())
		{
			string slotItemName = null;
			this.m_shipUpgradeSlots.TryGetValue(shipSlotSpecification.m_slotReferenceName, out slotItemName);
			if (slotItemName == null)
			{
				this.SetUpgrade(shipSlotSpecification.m_slotReferenceName, shipSlotSpecification.GetDefaultItem(), shipSlotSpecification.m_defaultFlipSlot);
				// m_defaultAdditionalKeys is a flat list of heading and value pairs, so the loop
				// steps by two.
				for (int j = 0; j < shipSlotSpecification.m_defaultAdditionalKeys.Length; j += 2)
				{
					string infoHeading = shipSlotSpecification.m_defaultAdditionalKeys[j];
					string infoValue = shipSlotSpecification.m_defaultAdditionalKeys[j + 1];
					// A value starting with "!" is a list of choices split on underscores. The
					// first part, which holds the marker, is skipped and one of the rest is picked
					// at random, so "!_red_blue" gives "red" or "blue".
					if (infoValue.StartsWith("!"))
					{
						string[] choices = infoValue.Split("_".ToCharArray());
						infoValue = choices[UnityEngine.Random.Range(1, choices.Length)];
					}
					this.SetExtraInfo(shipSlotSpecification.m_slotReferenceName, infoHeading, infoValue);
				}
			}
			else if (JalreFen.Singleton<ShipUpgradeEquippableCatalogue>.Instance.GetUpgradeByName(slotItemName) == null)
			{
				this.SetUpgrade(shipSlotSpecification.m_slotReferenceName, shipSlotSpecification.GetDefaultItem(), shipSlotSpecification.m_defaultFlipSlot);
			}
		}
		// Both flags are set even if no slot changed, so both images are regenerated after a
		// patch.
		this.m_requiresLiveryRefresh = true;
		this.m_requiresPhotoRefresh = true;
	}

	// Token: 0x0600D246 RID: 53830 RVA: 0x003ED1A4 File Offset: 0x003EB5A4
	public ShipUpgradeEquippableCatalogueItem GetUpgrade(string slotReference)
	{
		string name;
		this.m_shipUpgradeSlots.TryGetValue(slotReference, out name);
		// A missing slot and a name the catalogue cannot resolve both give null; GetCurrentValue
		// and ApplyOverlay check for this.
		if (name == null)
		{
			return null;
		}
		return JalreFen.Singleton<ShipUpgradeEquippableCatalogue>.Instance.GetUpgradeByName(name);
	}

	// Token: 0x0600D247 RID: 53831 RVA: 0x003ED1D4 File Offset: 0x003EB5D4
	public string GetExtraInfo(string slotReference, string infoHeading)
	{
		string result = null;
		Dictionary<string, string> slotExtraData = null;
		this.m_shipUpgradeExtraData.TryGetValue(slotReference, out slotExtraData);
		// Returns null when either the slot or the heading has no entry.
		if (slotExtraData != null)
		{
			slotExtraData.TryGetValue(infoHeading, out result);
		}
		return result;
	}

	// Token: 0x0600D248 RID: 53832 RVA: 0x003ED204 File Offset: 0x003EB604
	public void SetExtraInfo(string slotReference, string infoHeading, string value)
	{
		Dictionary<string, string> slotExtraData = null;
		this.m_shipUpgradeExtraData.TryGetValue(slotReference, out slotExtraData);
		// The map for a slot is created on its first write.
		if (slotExtraData == null)
		{
			this.m_shipUpgradeExtraData[slotReference] = new Dictionary<string, string>();
		}
		this.m_shipUpgradeExtraData[slotReference][infoHeading] = value;
		this.m_requiresLiveryRefresh = true;
		this.m_requiresPhotoRefresh = true;
	}

	// Token: 0x0400CE90 RID: 52880
	[JsonProperty]
	private string m_shipName;

	// Token: 0x0400CE91 RID: 52881
	private ProcessedLanguageData.ProcessedString m_shipNameLang;

	// Token: 0x0400CE92 RID: 52882
	private bool m_requiresPhotoRefresh;

	// Token: 0x0400CE93 RID: 52883
	private bool m_requiresLiveryRefresh;

	// Token: 0x0400CE94 RID: 52884
	[JsonProperty]
	private Dictionary<string, string> m_shipUpgradeSlots = new Dictionary<string, string>();

	// Token: 0x0400CE95 RID: 52885
	[JsonProperty]
	private Dictionary<string, Dictionary<string, string>> m_shipUpgradeExtraData = new Dictionary<string, Dictionary<string, string>>();

	// Token: 0x0400CE96 RID: 52886
	[JsonProperty]
	private PlayerShipStatistics m_shipStatistics = new PlayerShipStatistics();

	// Token: 0x0400CE97 RID: 52887
	private ShipUpgradeData.ShipLiveryWrapper m_shipLiveryWrapper = new ShipUpgradeData.ShipLiveryWrapper();

	// Token: 0x02000342 RID: 834
	public class ShipLiveryWrapper
	{
	}
}
