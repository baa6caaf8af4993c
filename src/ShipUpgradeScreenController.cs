/*
 * Drives the ship upgrade screen. Category buttons open a list of slot buttons, choosing a slot
 * fills a scrollable list of catalogue items, and choosing an item previews it on the ship model
 * and in a details panel. SetUpInitial has to run before any slot is shown: it records the prefab
 * instance IDs used as pool keys and builds the slot-name lookups of ship system references and
 * cameras. Buying charges the item price minus a trade-in share of the installed part's price and
 * writes the part into the campaign save's ship upgrade data. Livery, base texture and livery text
 * items are equipped free as soon as they are selected, and their art, flip, text and colour are
 * edited through popups that write extra info to the save and refresh photos.
 */
using JalreFen;
using System;
using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;

public class ShipUpgradeScreenController : MonoBehaviour
{
	/// <summary>
	/// Inspector-set top-level category. It holds the category types it groups and the named text
	/// key for its button label, so one button can cover several types.
	/// </summary>
	[Serializable]
	public class ShipUpgradeCategoryButtonData
	{
		[SerializeField]
		public ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType[] m_categoryFilter;

		[SerializeField]
		[NamedText]
		public string m_namedText;
	}

	/// <summary>
	/// Start creates one category button per entry, in array order.
	/// </summary>
	[SerializeField]
	private ShipUpgradeCategoryButtonData[] m_categories;

	[SerializeField]
	private LayoutGrid m_categoryLayoutGrid;

	[SerializeField]
	private GameObject m_categoryButtonPrefab;

	[SerializeField]
	private GameObject m_categoryIsSelectedArea;

	[SerializeField]
	private LayoutGrid m_subCategorySlotLayoutGrid;

	[SerializeField]
	private GameObject m_subCategorySlotPrefab;

	[SerializeField]
	private GameObject m_subCategorySlotPrefabLivery;

	[SerializeField]
	private LayoutGrid m_upgradeSelectLayoutGrid;

	[SerializeField]
	private GameObject m_upgradeSelectPrefab;

	[SerializeField]
	private GameObject m_upgradeSelectPrefabLiveryItem;

	[SerializeField]
	private ScrollableArea m_scrollActiveArea;

	[SerializeField]
	private TextSetter m_selectedItemName;

	[SerializeField]
	private TextSetter m_selectedItemDescription;

	[SerializeField]
	private UpgradeableStatDisplaySmall[] m_selectedItemStats;

	[SerializeField]
	private GameObject m_selectedItemStatsParent;

	[SerializeField]
	private LayoutGrid m_selectedItemLayout;

	[SerializeField]
	private PurchaseEquipButton m_purchaseButton;

	[SerializeField]
	private StandardButton m_purchaseButtonSelectable;

	[SerializeField]
	private GameObject m_isEquippedHierarchy;

	[SerializeField]
	private GameObject m_isUnequippedHierarchy;

	[SerializeField]
	private GameObject m_shipRoot;

	[SerializeField]
	private GameObject m_cameraRoot;

	[SerializeField]
	private FlashManagerFlashSetting m_previewFlashSetting;

	[SerializeField]
	private FlashManagerFlashSetting m_purchaseFlashSetting;

	[SerializeField]
	private GameObject m_standardItemHierarchy;

	[SerializeField]
	private GameObject m_liveryItemHierarchy;

	[SerializeField]
	private GameObject m_liveryCustomiseButtonHierarchy;

	[SerializeField]
	private UISelectable m_liveryCustomiseButton;

	[SerializeField]
	private UISelectable m_liveryFlipButton;

	[SerializeField]
	private GameObject m_liveryColourableItemHierarchy;

	[SerializeField]
	private GameObject m_liveryTextItemHierarchy;

	[SerializeField]
	private TextSetter m_shipName;

	[SerializeField]
	private ShipUpgradeColourGroupTypeSelection m_colourableConfigDisplay;

	[SerializeField]
	private GameObject m_pixelArtEditorPopup;

	[SerializeField]
	private TwoStateButton m_useShipNameButton;

	[SerializeField]
	private UISelectable m_customiseTextButton;

	[SerializeField]
	private UISelectable m_customiseTextColourButton;

	[SerializeField]
	private GameObject m_changeTextPopup;

	[SerializeField]
	private UISelectable m_renameShipButton;

	[SerializeField]
	private TextSetter m_currentText;

	[SerializeField]
	private GameObject m_singleColourSelectPopup;

	[SerializeField]
	private TextSetter m_shipStatsInfo;

	[SerializeField]
	private UIInteractionFilterHookToEvent m_backButtonEvent;

	[SerializeField]
	private UIInteractionFilterHookToEvent m_customiseButtonEvent;

	[SerializeField]
	private UIInteractionFilterHookToEvent m_backFromCustomiseButtonEvent;

	[SerializeField]
	private GameObject m_customiseHierarchy;

	[SerializeField]
	private GameObject m_customiseIsAllowedHierarchy;

	[SerializeField]
	private ShipGraphics m_shipGraphics;

	[SerializeField]
	[NamedText]
	private string m_installButtonTextStandard;

	[SerializeField]
	[NamedText]
	private string m_installButtonTextRefund;

	/// <summary>
	/// Fraction of the installed part's price credited against a replacement. At 0.5, an installed
	/// part priced 300 takes 150 off the new price.
	/// </summary>
	[SerializeField]
	private float m_tradeInValue = 0.5f;

	[SerializeField]
	private UIInteractionFilterStandardControllerAutopressDualFilter m_dualFilterAutopress;

	/// <summary>
	/// Fixed Y spacing for the slot grid when the selected category has no livery-type slot.
	/// </summary>
	[SerializeField]
	private int m_layoutGridSpacingYNormal = 100;

	/// <summary>
	/// Fixed Y spacing for the slot grid when at least one Livery, BaseTexture or LiveryText slot
	/// is listed.
	/// </summary>
	[SerializeField]
	private int m_layoutGridSpacingYLivery = 100;

	/// <summary>
	/// Buttons created in Start. SelectCategory walks them to highlight only the chosen one.
	/// </summary>
	private List<TwoStateButton> m_categoryButtons = new List<TwoStateButton>();

	/// <summary>
	/// Pooled slot objects currently listed. They go back to the pool when another category is
	/// chosen, and they are scanned after an equip to update the matching slot's label.
	/// </summary>
	private List<GameObject> m_createdSubCategoryObjects = new List<GameObject>();

	/// <summary>
	/// TwoStateButton components of the slot objects, kept alongside them for highlight and default
	/// toggling.
	/// </summary>
	private List<TwoStateButton> m_createdSubCategoryButtons = new List<TwoStateButton>();

	/// <summary>
	/// Pooled item objects. ItemSelect is subscribed on creation and unsubscribed before return, so
	/// a reused object does not pick up a second subscription.
	/// </summary>
	private List<GameObject> m_createdUpgradeButtonObjects = new List<GameObject>();

	/// <summary>
	/// Scroll buttons of the listed items. ItemSelect and the equip paths iterate them to update
	/// highlight and equipped marks.
	/// </summary>
	private List<TwoStateButton> m_createdUpgradeButtons = new List<TwoStateButton>();

	/// <summary>
	/// Slot reference name mapped to the system references under m_shipRoot that report it. Several
	/// references can share one slot.
	/// </summary>
	private Dictionary<string, List<ShipUpgradeSystemReference>> m_allUpgradeReferences = new Dictionary<string, List<ShipUpgradeSystemReference>>();

	/// <summary>
	/// Upgrade reference name mapped to its camera. A later camera with the same name overwrites an
	/// earlier one.
	/// </summary>
	private Dictionary<string, ShipUpgradeCameraReference> m_allUpgradeCameras = new Dictionary<string, ShipUpgradeCameraReference>();

	/// <summary>
	/// Slot set by SelectSubCategory. ItemSelect, purchase and the livery edit handlers read it.
	/// </summary>
	private ShipUpgradeSpecification.ShipSlotSpecification m_currentSlot;

	/// <summary>
	/// Item last passed to ItemSelect. Purchase and the livery popups act on it.
	/// </summary>
	private ShipUpgradeEquippableCatalogueItem m_currentItem;

	/// <summary>
	/// The one upgrade camera left active. Switching slots or disabling the screen turns it off.
	/// </summary>
	private ShipUpgradeCameraReference m_currentCamera;

	private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_missionsFlownNumber = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();

	/// <summary>
	/// The "{0:N0}" format groups thousands, so 12345 is shown as 12,345 in an English culture.
	/// </summary>
	private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_totalValueNumber = new ProcessedLanguageDataHelpers.ProcessedLanguageInt("{0:N0}", true);

	/// <summary>
	/// Instance IDs of the prefabs, passed with the prefab to the pool. They are zero until
	/// SetUpInitial records them.
	/// </summary>
	private int m_orSubCategorySlotPrefab;

	private int m_orUpgradeSelectPrefab;

	private int m_orUpgradeSelectPrefabLivery;

	private int m_orSubCategorySlotPrefabLivery;

	/// <summary>
	/// Builds the category buttons and sets their alerts from the save's unlocked flags, wires the
	/// button and event handlers, starts with nothing selected and fills in the stats line.
	/// </summary>
	private void Start()
	{
		ShipUpgradeCategoryButtonData[] categories = m_categories;
		foreach (ShipUpgradeCategoryButtonData c in categories)
		{
			GameObject buttonObject = UnityEngine.Object.Instantiate(m_categoryButtonPrefab);
			buttonObject.transform.parent = m_categoryLayoutGrid.transform;
			TwoStateButton twoStateButton = buttonObject.GetComponent<TwoStateButton>();
			twoStateButton.SetText(Singleton<LanguageCatalogue>.Instance.GetNamedText(c.m_namedText).GetProcessed());
			m_categoryButtons.Add(twoStateButton);
			// Copied into a local so each click closure works on its own category.
			ShipUpgradeCategoryButtonData cat = c;
			// The alert shows if any of the category's types is flagged unlocked in the save. The
			// loop does not stop early, but the result is the same.
			bool anyCategoryUnlocked = false;
			ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType[] categoryFilter = cat.m_categoryFilter;
			foreach (ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType categoryType in categoryFilter)
			{
				if (Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().IsShipUpgradeCategoryUnlocked((int)categoryType))
				{
					anyCategoryUnlocked = true;
				}
			}
			if (anyCategoryUnlocked)
			{
				buttonObject.GetComponent<AlertNotificationDisplay>().ShowAlert(true);
			}
			else
			{
				buttonObject.GetComponent<AlertNotificationDisplay>().ShowAlert(false);
			}
			// A click selects the category, then clears the unlocked flag for its types and hides
			// the alert. The alert stays hidden until the save flags a type again.
			twoStateButton.OnClick += delegate
			{
				SelectCategory(cat, twoStateButton);
				categoryFilter = cat.m_categoryFilter;
				foreach (ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType filterType in categoryFilter)
				{
					Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().ClearShipUpgradeCategory((int)filterType);
				}
				twoStateButton.GetComponent<AlertNotificationDisplay>().ShowAlert(false);
			};
		}
		m_categoryIsSelectedArea.SetActive(false);
		m_categoryLayoutGrid.RepositionChildren();
		m_purchaseButtonSelectable.OnClick += PurchaseCurrent;
		m_liveryCustomiseButton.OnClick += CustomiseLiveryArt;
		m_liveryFlipButton.OnClick += FlipLiveryArt;
		m_useShipNameButton.OnClick += ToggleUseShipName;
		m_customiseTextButton.OnClick += CustomiseText;
		m_customiseTextColourButton.OnClick += CustomiseTextColour;
		m_renameShipButton.OnClick += RenameShip;
		// The back action deselects the category, which returns the item buttons to the pool and
		// hides the selected area.
		m_backButtonEvent.OnAction += delegate
		{
			SelectCategory(null, null);
		};
		// The customise view starts hidden. The customise action shows it and hides the entry
		// hierarchy, and the back action swaps them again.
		m_customiseHierarchy.SetActive(false);
		m_customiseIsAllowedHierarchy.SetActive(false);
		m_customiseButtonEvent.OnAction += delegate
		{
			m_customiseHierarchy.SetActive(true);
			m_customiseIsAllowedHierarchy.SetActive(false);
		};
		m_backFromCustomiseButtonEvent.OnAction += delegate
		{
			m_customiseHierarchy.SetActive(false);
			m_customiseIsAllowedHierarchy.SetActive(true);
		};
		RefreshStats();
	}

	/// <summary>
	/// Applies the saved upgrades to the ship graphics, caches the prefab IDs and builds both
	/// lookups. The lists in m_allUpgradeReferences outlive the call, so a second call adds every
	/// reference again.
	/// </summary>
	public void SetUpInitial()
	{
		m_shipGraphics.OverrideWith(Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData());
		m_orSubCategorySlotPrefab = m_subCategorySlotPrefab.GetInstanceID();
		m_orSubCategorySlotPrefabLivery = m_subCategorySlotPrefabLivery.GetInstanceID();
		m_orUpgradeSelectPrefab = m_upgradeSelectPrefab.GetInstanceID();
		m_orUpgradeSelectPrefabLivery = m_upgradeSelectPrefabLiveryItem.GetInstanceID();
		ShipUpgradeSystemReference[] systemReferences = m_shipRoot.GetComponentsInChildren<ShipUpgradeSystemReference>();
		foreach (ShipUpgradeSystemReference shipUpgradeSystemReference in systemReferences)
		{
			List<ShipUpgradeSystemReference> slotReferences = null;
			// A missing key leaves slotReferences null, so the list is created and stored on first
			// sight of a slot name.
			m_allUpgradeReferences.TryGetValue(shipUpgradeSystemReference.GetSlotReference(), out slotReferences);
			if (slotReferences == null)
			{
				slotReferences = new List<ShipUpgradeSystemReference>();
				m_allUpgradeReferences[shipUpgradeSystemReference.GetSlotReference()] = slotReferences;
			}
			slotReferences.Add(shipUpgradeSystemReference);
			shipUpgradeSystemReference.SetUpForShipUpgrade();
		}
		// Passing true includes inactive cameras, which matters because cameras stay inactive
		// until their slot is chosen.
		ShipUpgradeCameraReference[] cameraReferences = m_cameraRoot.GetComponentsInChildren<ShipUpgradeCameraReference>(true);
		foreach (ShipUpgradeCameraReference shipUpgradeCameraReference in cameraReferences)
		{
			m_allUpgradeCameras[shipUpgradeCameraReference.GetUpgradeReference()] = shipUpgradeCameraReference;
		}
	}

	/// <summary>
	/// Missions flown is successful plus failed missions. Total value sums the installed part's
	/// price over the spec's slots, for example 4 + 2 = 6 missions and parts at 100, 250 and 0
	/// giving 350. Both values fill the two arguments of the stats text.
	/// </summary>
	private void RefreshStats()
	{
		SaveData data = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();
		int missionsFlown = data.GetShipUpgradeData().GetShipStatistics().GetMissionsSuccessful()
			.Get() + data.GetShipUpgradeData().GetShipStatistics().GetMissionsFailed().Get();
		m_missionsFlownNumber.SetValue(missionsFlown);
		int totalValue = 0;
		ShipUpgradeSpecification upgradeSpecification = Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetUpgradeSpecification();
		IReadOnlyList<ShipUpgradeSpecification.ShipSlotSpecification> allSlots = upgradeSpecification.GetAllSlots();
		foreach (ShipUpgradeSpecification.ShipSlotSpecification slot in allSlots)
		{
			int price = data.GetShipUpgradeData().GetUpgrade(slot.m_slotReferenceName).GetPrice();
			totalValue += price;
		}
		m_totalValueNumber.SetValue(totalValue);
		m_shipStatsInfo.SetText(Singleton<LanguageCatalogue>.Instance.GetNamedText("screen_spacecraft_stats_display").GetProcessed(m_missionsFlownNumber.GetProcessed(), m_totalValueNumber.GetProcessed()));
	}

	/// <summary>
	/// Switches off and forgets the active camera, so the next slot selection finds m_currentCamera
	/// null and activates its own camera.
	/// </summary>
	private void OnDisable()
	{
		if (m_currentCamera != null)
		{
			m_currentCamera.gameObject.SetActive(false);
			m_currentCamera = null;
		}
	}

	/// <summary>
	/// Returns the live dictionary itself, so callers see the same entries this class uses.
	/// </summary>
	public Dictionary<string, ShipUpgradeCameraReference> GetUpgradeCameraLookup()
	{
		return m_allUpgradeCameras;
	}

	/// <summary>
	/// Reapplies the saved upgrade data to the ship graphics and shows the ship again.
	/// </summary>
	public void ResetShip()
	{
		m_shipGraphics.OverrideWith(Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData());
		m_shipGraphics.gameObject.SetActive(true);
	}

	public void HideShip()
	{
		m_shipGraphics.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs on every enable, and in Unity before Start on the first one, when m_categoryButtons is
	/// still empty. It clears the selection and shows the saved ship name.
	/// </summary>
	private void OnEnable()
	{
		SelectCategory(null, null);
		m_shipName.SetText(Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData().GetShipName());
	}

	/// <summary>
	/// Highlights the matching category button; a null button highlights none. Item buttons go back
	/// to the pool either way. With a category, the slot buttons are rebuilt and the first slot is
	/// selected. With null, the slot objects stay parented and only the selected area is hidden.
	/// </summary>
	private void SelectCategory(ShipUpgradeCategoryButtonData category, TwoStateButton tsb)
	{
		foreach (TwoStateButton categoryButton in m_categoryButtons)
		{
			categoryButton.SetHighlighted(categoryButton == tsb);
		}
		// Unsubscribes before pooling so a reused item object does not call ItemSelect twice.
		foreach (GameObject createdUpgradeButtonObject in m_createdUpgradeButtonObjects)
		{
			createdUpgradeButtonObject.GetComponent<ShipUpgradeItemButton>().OnSelectItem -= ItemSelect;
			Singleton<PoolManager>.Instance.ReturnToPool(createdUpgradeButtonObject);
		}
		m_createdUpgradeButtonObjects.Clear();
		m_createdUpgradeButtons.Clear();
		if (category != null)
		{
			foreach (GameObject createdSubCategoryObject in m_createdSubCategoryObjects)
			{
				Singleton<PoolManager>.Instance.ReturnToPool(createdSubCategoryObject);
			}
			m_createdSubCategoryObjects.Clear();
			m_createdSubCategoryButtons.Clear();
			ShipUpgradeSpecification upgradeSpecification = Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetUpgradeSpecification();
			ShipUpgradeData shipUpgradeData = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData()
				.GetShipUpgradeData();
			ShipUpgradeSpecification.ShipSlotSpecification firstSlot = null;
			TwoStateButton firstSlotButton = null;
			int slotCount = 0;
			bool hasLiverySlot = false;
			ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType[] categoryFilter = category.m_categoryFilter;
			// Slots are grouped by filter order, then by spec order. With filter [A, B] and slots
			// s1 of type B and s2 of type A, s2 comes first. A type listed twice in the filter
			// lists its slots twice.
			foreach (ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType shipUpgradeCategoryType in categoryFilter)
			{
				IReadOnlyList<ShipUpgradeSpecification.ShipSlotSpecification> allSlots = upgradeSpecification.GetAllSlots();
				foreach (ShipUpgradeSpecification.ShipSlotSpecification slot in allSlots)
				{
					if (shipUpgradeCategoryType != slot.m_category)
					{
						continue;
					}
					GameObject slotObject = null;
					// Livery, BaseTexture and LiveryText slots use the livery slot prefab and
					// switch the grid to livery spacing.
					if (slot.m_category == ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.Livery || slot.m_category == ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.BaseTexture || slot.m_category == ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.LiveryText)
					{
						slotObject = Singleton<PoolManager>.Instance.GetFromPoolNoReparent(m_subCategorySlotPrefabLivery, m_orSubCategorySlotPrefabLivery);
						hasLiverySlot = true;
					}
					else
					{
						slotObject = Singleton<PoolManager>.Instance.GetFromPoolNoReparent(m_subCategorySlotPrefab, m_orSubCategorySlotPrefab);
					}
					// The pool fetch does not reparent, so the object is attached to the slot grid
					// here.
					slotObject.transform.parent = m_subCategorySlotLayoutGrid.transform;
					TwoStateButton slotTwoStateButton = slotObject.GetComponentInChildren<TwoStateButton>();
					// Only the first slot created becomes the default button, counted across all
					// filter types. slotCount is never reset between types.
					slotTwoStateButton.SetIsDefault(slotCount == 0);
					m_createdSubCategoryButtons.Add(slotTwoStateButton);
					ShipUpgradeSlotButton slotButton = slotObject.GetComponent<ShipUpgradeSlotButton>();
					ShipUpgradeEquippableCatalogueItem upgrade = shipUpgradeData.GetUpgrade(slot.m_slotReferenceName);
					// The slot label shows the title of the part installed there, and
					// SelectSubCategory is the click callback.
					slotButton.SetUp(slot.GetFullString(), upgrade.GetFullTextTitle(), slot, SelectSubCategory);
					m_createdSubCategoryObjects.Add(slotObject);
					// firstSlotButton and firstSlot are set together from the first matching slot.
					if (firstSlotButton == null)
					{
						firstSlotButton = slotTwoStateButton;
					}
					if (firstSlot == null)
					{
						firstSlot = slot;
					}
					slotCount++;
				}
			}
			m_categoryIsSelectedArea.SetActive(true);
			if (hasLiverySlot)
			{
				m_subCategorySlotLayoutGrid.SetFixedSpacingY(m_layoutGridSpacingYLivery);
			}
			else
			{
				m_subCategorySlotLayoutGrid.SetFixedSpacingY(m_layoutGridSpacingYNormal);
			}
			m_subCategorySlotLayoutGrid.RepositionChildren();
			// If no slot matched, both arguments are null. SelectSubCategory then clears the item
			// list and turns off the camera.
			SelectSubCategory(firstSlot, firstSlotButton);
		}
		else
		{
			m_categoryIsSelectedArea.SetActive(false);
		}
	}

	/// <summary>
	/// Highlights the chosen slot, clears the item list and resets effects on the previous slot's
	/// references. It then lists the unlocked items for the slot's category, switches the camera
	/// and selects the installed item.
	/// </summary>
	private void SelectSubCategory(ShipUpgradeSpecification.ShipSlotSpecification slot, TwoStateButton tsb)
	{
		ShipUpgradeData shipUpgradeData = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData();
		foreach (TwoStateButton createdSubCategoryButton in m_createdSubCategoryButtons)
		{
			createdSubCategoryButton.SetHighlighted(tsb == createdSubCategoryButton);
			createdSubCategoryButton.SetIsDefault(tsb == createdSubCategoryButton);
		}
		foreach (GameObject createdUpgradeButtonObject in m_createdUpgradeButtonObjects)
		{
			createdUpgradeButtonObject.GetComponent<ShipUpgradeItemButton>().OnSelectItem -= ItemSelect;
			Singleton<PoolManager>.Instance.ReturnToPool(createdUpgradeButtonObject);
		}
		m_createdUpgradeButtonObjects.Clear();
		m_createdUpgradeButtons.Clear();
		m_scrollActiveArea.ResetForRepopulate();
		ShipUpgradeItemButton installedItemButton = null;
		// The previous slot's references are reset before m_currentSlot changes, even when the
		// same slot is chosen again, so a preview left from the old slot is cleared.
		if (m_currentSlot != null)
		{
			List<ShipUpgradeSystemReference> slotReferences = null;
			m_allUpgradeReferences.TryGetValue(m_currentSlot.m_slotReferenceName, out slotReferences);
			if (slotReferences != null)
			{
				foreach (ShipUpgradeSystemReference slotReference in slotReferences)
				{
					slotReference.ResetEffect();
				}
			}
		}
		m_currentSlot = slot;
		if (slot != null)
		{
			int research = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetResearch();
			List<ShipUpgradeEquippableCatalogueItem> allItems = Singleton<ShipUpgradeEquippableCatalogue>.Instance.GetAllItems();
			// Sorted by force sort index, then research unlock threshold, then identifier name
			// through string CompareTo. Two items with force index 0 and thresholds 10 and 5 put
			// the 5 first.
			allItems.Sort((ShipUpgradeEquippableCatalogueItem a, ShipUpgradeEquippableCatalogueItem b) => (a.GetForceSortIndex() != b.GetForceSortIndex()) ? (a.GetForceSortIndex() - b.GetForceSortIndex()) : ((a.GetResearchUnlockThreshold() != b.GetResearchUnlockThreshold()) ? (a.GetResearchUnlockThreshold() - b.GetResearchUnlockThreshold()) : a.GetIdentifierName().CompareTo(b.GetIdentifierName())));
			foreach (ShipUpgradeEquippableCatalogueItem catalogueItem in allItems)
			{
				// Skips items of other categories and items above the research level. At research
				// 40, a threshold of 40 is listed and 41 is not.
				if (catalogueItem.GetCategoryType() != slot.m_category || catalogueItem.GetResearchUnlockThreshold() > research)
				{
					continue;
				}
				GameObject itemObject;
				// Only Livery items use the livery item prefab. BaseTexture and LiveryText items
				// use the standard one even though their slots use the livery slot prefab.
				if (catalogueItem.GetCategoryType() == ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.Livery)
				{
					itemObject = Singleton<PoolManager>.Instance.GetFromPoolNoReparent(m_upgradeSelectPrefabLiveryItem, m_orUpgradeSelectPrefabLivery);
				}
				else
				{
					itemObject = Singleton<PoolManager>.Instance.GetFromPoolNoReparent(m_upgradeSelectPrefab, m_orUpgradeSelectPrefab);
				}
				itemObject.transform.parent = m_upgradeSelectLayoutGrid.transform;
				// Position is zeroed here and set by the grid's RepositionChildren after the loop.
				itemObject.transform.localPosition = Vector3.zero;
				TwoStateButtonScrollableArea scrollButton = itemObject.GetComponent<TwoStateButtonScrollableArea>();
				scrollButton.SetScrollArea(m_scrollActiveArea);
				itemObject.GetComponent<ShipUpgradeItemButton>().SetUp(catalogueItem);
				// The installed part is found by reference equality with the save's item for the
				// slot. That button becomes equipped and default.
				bool isInstalled = catalogueItem == shipUpgradeData.GetUpgrade(slot.m_slotReferenceName);
				ShipUpgradeItemButton itemButton = itemObject.GetComponent<ShipUpgradeItemButton>();
				itemButton.SetEquipped(isInstalled);
				if (isInstalled)
				{
					installedItemButton = itemButton;
				}
				scrollButton.SetIsDefault(isInstalled);
				itemButton.OnSelectItem += ItemSelect;
				m_createdUpgradeButtons.Add(scrollButton);
				m_createdUpgradeButtonObjects.Add(itemObject);
			}
			// Livery, BaseTexture and LiveryText slots turn autopress filter B off; all other
			// categories turn it on.
			switch (slot.m_category)
			{
			case ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.Livery:
			case ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.BaseTexture:
			case ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.LiveryText:
				m_dualFilterAutopress.SetAutoPressFilterB(false);
				break;
			default:
				m_dualFilterAutopress.SetAutoPressFilterB(true);
				break;
			}
			ShipUpgradeCameraReference slotCamera = null;
			m_allUpgradeCameras.TryGetValue(slot.m_slotReferenceName, out slotCamera);
			// Only one upgrade camera is active at a time. This assumes every selectable slot has
			// a camera entry; if none exists, slotCamera stays null and the SetActive call on it
			// fails.
			if (slotCamera != m_currentCamera)
			{
				if (m_currentCamera != null)
				{
					m_currentCamera.gameObject.SetActive(false);
					m_currentCamera = null;
				}
				m_currentCamera = slotCamera;
				m_currentCamera.gameObject.SetActive(true);
			}
		}
		else if (m_currentCamera != null)
		{
			m_currentCamera.gameObject.SetActive(false);
			m_currentCamera = null;
		}
		// Repositioning comes before RefreshBounds and ItemSelect, so the scroll bounds and the
		// centring both use the final button positions.
		m_upgradeSelectLayoutGrid.RepositionChildren();
		m_scrollActiveArea.RefreshBounds();
		// If the installed part is not among the listed items, nothing is selected and the details
		// panel keeps its previous content.
		if (installedItemButton != null)
		{
			ItemSelect(installedItemButton.GetItem());
		}
	}

	/// <summary>
	/// Records the item, highlights and centres its button, and shows the detail hierarchy for its
	/// category. Livery-type items are equipped at once; other items get a net price. It then fills
	/// the stat comparison and sends the item to the slot's ship references for preview.
	/// </summary>
	private void ItemSelect(ShipUpgradeEquippableCatalogueItem item)
	{
		m_currentItem = item;
		ShipUpgradeData shipUpgradeData = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData();
		foreach (TwoStateButton createdUpgradeButton in m_createdUpgradeButtons)
		{
			ShipUpgradeItemButton component = createdUpgradeButton.GetComponent<ShipUpgradeItemButton>();
			createdUpgradeButton.SetHighlighted(component.GetItem() == item);
			if (component.GetItem() == item)
			{
				m_scrollActiveArea.SetScrollByCentreTo(createdUpgradeButton.transform.localPosition);
			}
		}
		// Set for the categories equipped free on selection: Livery, LiveryText and BaseTexture.
		bool flag = false;
		switch (item.GetCategoryType())
		{
		case ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.Livery:
			m_liveryItemHierarchy.SetActive(true);
			m_liveryTextItemHierarchy.SetActive(false);
			m_liveryColourableItemHierarchy.SetActive(false);
			m_standardItemHierarchy.SetActive(false);
			m_customiseIsAllowedHierarchy.SetActive(false);
			// Only custom liveries show the customise-art button.
			if (((ShipUpgradeEquippableLiveryCatalogueItem)item).IsCustomLivery())
			{
				m_liveryCustomiseButtonHierarchy.SetActive(true);
			}
			else
			{
				m_liveryCustomiseButtonHierarchy.SetActive(false);
			}
			flag = true;
			break;
		case ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.LiveryText:
		{
			m_liveryItemHierarchy.SetActive(false);
			ShipUpgradeEquippableLiveryCatalogueItem shipUpgradeEquippableLiveryCatalogueItem = (ShipUpgradeEquippableLiveryCatalogueItem)item;
			// An empty text item hides both the text editing controls and the customise entry.
			m_liveryTextItemHierarchy.SetActive(!shipUpgradeEquippableLiveryCatalogueItem.IsEmptyItem());
			m_liveryColourableItemHierarchy.SetActive(false);
			m_standardItemHierarchy.SetActive(false);
			m_customiseIsAllowedHierarchy.SetActive(!shipUpgradeEquippableLiveryCatalogueItem.IsEmptyItem());
			RefreshTextEditView();
			flag = true;
			break;
		}
		case ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType.BaseTexture:
			m_liveryItemHierarchy.SetActive(false);
			m_liveryTextItemHierarchy.SetActive(false);
			m_liveryColourableItemHierarchy.SetActive(true);
			m_customiseIsAllowedHierarchy.SetActive(true);
			m_standardItemHierarchy.SetActive(false);
			m_colourableConfigDisplay.SetUp(m_currentSlot.m_slotReferenceName);
			flag = true;
			break;
		default:
			m_liveryItemHierarchy.SetActive(false);
			m_liveryTextItemHierarchy.SetActive(false);
			m_liveryColourableItemHierarchy.SetActive(false);
			m_standardItemHierarchy.SetActive(true);
			m_customiseIsAllowedHierarchy.SetActive(false);
			break;
		}
		m_selectedItemName.SetText(item.GetFullTextTitle());
		m_selectedItemDescription.SetText(Singleton<LanguageCatalogue>.Instance.GetNamedText(item.GetDescriptionNamedText()).GetProcessed());
		// True when the selected item is already installed in the current slot.
		bool flag2 = shipUpgradeData.GetUpgrade(m_currentSlot.m_slotReferenceName) == item;
		if (!flag2)
		{
			// A free equip: writes the part with the slot's flip setting, refreshes photos, then
			// updates the equipped marks and the slot button's title.
			if (flag)
			{
				bool flipped = Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetUpgradeSpecification().IsFlipSlot(m_currentSlot.m_slotReferenceName);
				shipUpgradeData.SetUpgrade(m_currentSlot.m_slotReferenceName, item, flipped);
				flag2 = true;
				shipUpgradeData.RefreshPhotos();
				foreach (TwoStateButton createdUpgradeButton2 in m_createdUpgradeButtons)
				{
					ShipUpgradeItemButton component2 = createdUpgradeButton2.GetComponent<ShipUpgradeItemButton>();
					component2.SetEquipped(component2.GetItem() == item);
				}
				foreach (GameObject createdSubCategoryObject in m_createdSubCategoryObjects)
				{
					ShipUpgradeSlotButton component3 = createdSubCategoryObject.GetComponent<ShipUpgradeSlotButton>();
					if (component3.GetSlot() == m_currentSlot)
					{
						component3.SetItem(m_currentItem.GetFullTextTitle());
					}
				}
			}
			else
			{
				// Net price is the item price minus the rounded trade-in share of the installed
				// price. For an item at 500 replacing one at 300 at 0.5, the net is 350, which is
				// affordable if credits are at least 350. RoundToInt rounds halves to even, so
				// 62.5 becomes 62.
				int credits = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetCredits();
				int num = item.GetPrice();
				int price = shipUpgradeData.GetUpgrade(m_currentSlot.m_slotReferenceName).GetPrice();
				num -= Mathf.RoundToInt((float)price * m_tradeInValue);
				m_purchaseButton.SetPrice(num, num <= credits);
				// A net of zero or more uses the standard install text. A negative net, such as
				// 500 − 600 = −100, uses the refund text.
				if (num >= 0)
				{
					m_purchaseButtonSelectable.SetText(Singleton<LanguageCatalogue>.Instance.GetNamedText(m_installButtonTextStandard).GetProcessed());
				}
				else
				{
					m_purchaseButtonSelectable.SetText(Singleton<LanguageCatalogue>.Instance.GetNamedText(m_installButtonTextRefund).GetProcessed());
				}
			}
		}
		// Shows either the equipped state or the purchase state.
		m_isEquippedHierarchy.SetActive(flag2);
		m_isUnequippedHierarchy.SetActive(!flag2);
		// statSprites is read with the same index as statValues. Each display slot past the item's
		// stat count is hidden.
		string[] statSprites = item.GetStatSprites();
		int[] statValues = item.GetStatValues();
		// These are the installed part's stats, which after a free equip are the selected item's
		// own.
		int[] upgradeStatValues = shipUpgradeData.GetUpgrade(m_currentSlot.m_slotReferenceName).GetStatValues();
		int i;
		for (i = 0; i < m_selectedItemStats.Length; i++)
		{
			if (i < statValues.Length)
			{
				m_selectedItemStats[i].gameObject.SetActive(true);
				m_selectedItemStats[i].SetSprite(statSprites[i]);
				// The index into the installed part's stats is clamped, so a shorter stat array
				// repeats its last value. An empty installed array is skipped here; the check
				// below hides the stats parent in that case.
				if (upgradeStatValues.Length > 0)
				{
					m_selectedItemStats[i].SetDisplayStat(statValues[i], upgradeStatValues[Mathf.Clamp(i, 0, upgradeStatValues.Length - 1)]);
				}
			}
			else
			{
				m_selectedItemStats[i].gameObject.SetActive(false);
			}
		}
		if (upgradeStatValues.Length == 0)
		{
			m_selectedItemStatsParent.SetActive(false);
		}
		else
		{
			m_selectedItemStatsParent.SetActive(true);
		}
		m_selectedItemLayout.RepositionChildren();
		// Every reference for the slot takes the item. Items not yet installed get the preview
		// flash; installed ones stop it with true.
		List<ShipUpgradeSystemReference> value = null;
		m_allUpgradeReferences.TryGetValue(m_currentSlot.m_slotReferenceName, out value);
		if (value != null)
		{
			foreach (ShipUpgradeSystemReference item2 in value)
			{
				item2.SetUp(m_currentItem);
				if (!flag2)
				{
					item2.SetPreviewFlash(m_previewFlashSetting);
				}
				else
				{
					item2.StopPreviewFlash(true);
				}
			}
		}
	}

	/// <summary>
	/// Recomputes the net price with the same formula as ItemSelect. This must happen before
	/// SetUpgrade, because afterwards the installed price would be the new item's. A negative net
	/// is passed as a positive ModifyCredits amount, which adds credits.
	/// </summary>
	private void PurchaseCurrent()
	{
		ShipUpgradeData shipUpgradeData = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData();
		int credits = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetCredits();
		int num = m_currentItem.GetPrice();
		int price = shipUpgradeData.GetUpgrade(m_currentSlot.m_slotReferenceName).GetPrice();
		num -= Mathf.RoundToInt((float)price * m_tradeInValue);
		Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().ModifyCredits(-num);
		bool flipped = Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetUpgradeSpecification().IsFlipSlot(m_currentSlot.m_slotReferenceName);
		shipUpgradeData.SetUpgrade(m_currentSlot.m_slotReferenceName, m_currentItem, flipped);
		foreach (TwoStateButton createdUpgradeButton in m_createdUpgradeButtons)
		{
			ShipUpgradeItemButton component = createdUpgradeButton.GetComponent<ShipUpgradeItemButton>();
			component.SetEquipped(component.GetItem() == m_currentItem);
		}
		// Reruns ItemSelect so the panel switches to the equipped state and the preview flash is
		// stopped before the purchase flash starts.
		ItemSelect(m_currentItem);
		foreach (GameObject createdSubCategoryObject in m_createdSubCategoryObjects)
		{
			ShipUpgradeSlotButton component2 = createdSubCategoryObject.GetComponent<ShipUpgradeSlotButton>();
			if (component2.GetSlot() == m_currentSlot)
			{
				component2.SetItem(m_currentItem.GetFullTextTitle());
			}
		}
		List<ShipUpgradeSystemReference> value = null;
		m_allUpgradeReferences.TryGetValue(m_currentSlot.m_slotReferenceName, out value);
		if (value != null)
		{
			foreach (ShipUpgradeSystemReference item in value)
			{
				item.StopPreviewFlash(false);
				item.DoPurchaseFlash(m_purchaseFlashSetting);
			}
		}
		// Posts the install sound event and a rumble kick, then refreshes the stats because the
		// total value changed.
		WingroveRoot.Instance.PostEvent("SHIP_UPGRADE_INSTALL");
		Singleton<global::ControllerRumble>.Instance.GetRumbleMixerStamp().Kick();
		RefreshStats();
	}

	/// <summary>
	/// Cycles the slot's "Flip" extra info through 0, 1, 2, 3 and back to 0. A missing or empty
	/// value, or anything outside "0" to "3", becomes "0".
	/// </summary>
	private void FlipLiveryArt()
	{
		ShipUpgradeData shipUpgradeData = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData();
		string extraInfo = shipUpgradeData.GetExtraInfo(m_currentSlot.m_slotReferenceName, "Flip");
		string flipValue = "0";
		if (!string.IsNullOrEmpty(extraInfo))
		{
			switch (extraInfo)
			{
			case "0":
				flipValue = "1";
				break;
			case "1":
				flipValue = "2";
				break;
			case "2":
				flipValue = "3";
				break;
			default:
				flipValue = "0";
				break;
			}
		}
		shipUpgradeData.SetExtraInfo(m_currentSlot.m_slotReferenceName, "Flip", flipValue);
		shipUpgradeData.RefreshPhotos();
	}

	/// <summary>
	/// Opens the pixel art popup for the current livery item. On dismiss, SetUpgrade is called
	/// again for that item with the slot's flip setting, and the photos and item buttons are
	/// refreshed.
	/// </summary>
	private void CustomiseLiveryArt()
	{
		UIPopupData data = new UIPopupData();
		data.PopupStartCallback += delegate(UIPopUp uip)
		{
			uip.GetComponent<CustomLiveryCanvasState>().Setup((ShipUpgradeEquippableLiveryCatalogueItem)m_currentItem);
		};
		data.PopupDismissedCallback += delegate
		{
			ShipUpgradeData shipUpgradeData = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData();
			bool flipped = Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetUpgradeSpecification().IsFlipSlot(m_currentSlot.m_slotReferenceName);
			shipUpgradeData.SetUpgrade(m_currentSlot.m_slotReferenceName, m_currentItem, flipped);
			shipUpgradeData.RefreshPhotos();
			foreach (TwoStateButton createdUpgradeButton in m_createdUpgradeButtons)
			{
				createdUpgradeButton.GetComponent<ShipUpgradeItemButton>().Refresh();
			}
		};
		Singleton<UIPopupManager>.Instance.DisplayPopup(m_pixelArtEditorPopup, data);
	}

	/// <summary>
	/// A "CustomText" value of exactly "false" shows the ship name and highlights the use-ship-name
	/// button. Any other value, including a missing one, shows the stored "Text".
	/// </summary>
	private void RefreshTextEditView()
	{
		ShipUpgradeData shipUpgradeData = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData();
		string customTextSetting = shipUpgradeData.GetExtraInfo(m_currentSlot.m_slotReferenceName, "CustomText");
		if (customTextSetting == "false")
		{
			m_currentText.SetText(shipUpgradeData.GetShipName());
			m_useShipNameButton.SetHighlighted(true);
			return;
		}
		string liveryText = shipUpgradeData.GetExtraInfo(m_currentSlot.m_slotReferenceName, "Text");
		m_currentText.SetText(new ProcessedLanguageData.ProcessedString(liveryText));
		m_useShipNameButton.SetHighlighted(false);
	}

	/// <summary>
	/// "true" switches to "false". Any other value switches to "true", and if the stored text is
	/// empty or "##SHIPNAME##" it is seeded with the ship name and the text editor opens.
	/// </summary>
	private void ToggleUseShipName()
	{
		ShipUpgradeData shipUpgradeData = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData();
		string customTextSetting = shipUpgradeData.GetExtraInfo(m_currentSlot.m_slotReferenceName, "CustomText");
		if (customTextSetting == "true")
		{
			shipUpgradeData.SetExtraInfo(m_currentSlot.m_slotReferenceName, "CustomText", "false");
		}
		else
		{
			shipUpgradeData.SetExtraInfo(m_currentSlot.m_slotReferenceName, "CustomText", "true");
			string liveryText = shipUpgradeData.GetExtraInfo(m_currentSlot.m_slotReferenceName, "Text");
			if (string.IsNullOrEmpty(liveryText) || liveryText == "##SHIPNAME##")
			{
				shipUpgradeData.SetExtraInfo(m_currentSlot.m_slotReferenceName, "Text", shipUpgradeData.GetShipName().GetString());
				CustomiseText();
			}
		}
		RefreshTextEditView();
		shipUpgradeData.RefreshPhotos();
	}

	/// <summary>
	/// Forces custom text mode and seeds an empty or "##SHIPNAME##" text with the ship name before
	/// the popup opens. The popup writes each change to the save and refreshes the view and photos.
	/// </summary>
	private void CustomiseText()
	{
		ShipUpgradeData sud = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData();
		sud.SetExtraInfo(m_currentSlot.m_slotReferenceName, "CustomText", "true");
		string text = sud.GetExtraInfo(m_currentSlot.m_slotReferenceName, "Text");
		if (string.IsNullOrEmpty(text) || text == "##SHIPNAME##")
		{
			sud.SetExtraInfo(m_currentSlot.m_slotReferenceName, "Text", sud.GetShipName().GetString());
			text = sud.GetShipName().GetString();
		}
		RefreshTextEditView();
		UIPopupData data = new UIPopupData();
		data.PopupStartCallback += delegate(UIPopUp uip)
		{
			EditSingleStringPopup popup = uip.GetComponent<EditSingleStringPopup>();
			popup.SetUp(text, Singleton<LanguageCatalogue>.Instance.GetNamedText("screen_spacecraft_heading_edit_text").GetProcessed(), 25, "keyboard_liverytext", "keyboard_liverytext_sub");
			popup.OnTextChange += delegate(string newText)
			{
				sud.SetExtraInfo(m_currentSlot.m_slotReferenceName, "Text", newText);
				RefreshTextEditView();
				sud.RefreshPhotos();
			};
		};
		data.PopupDismissedCallback += delegate
		{
			RefreshTextEditView();
			sud.RefreshPhotos();
		};
		Singleton<UIPopupManager>.Instance.DisplayPopup(m_changeTextPopup, data);
	}

	/// <summary>
	/// Opens the colour popup for the current slot with the camera lookup, and refreshes photos
	/// whenever a colour changes.
	/// </summary>
	private void CustomiseTextColour()
	{
		UIPopupData data = new UIPopupData();
		data.PopupStartCallback += delegate(UIPopUp uid)
		{
			ShipUpgradeCustomColourPopup colourPopup = uid.GetComponent<ShipUpgradeCustomColourPopup>();
			colourPopup.SetUp(m_currentSlot.m_slotReferenceName, m_allUpgradeCameras, true);
			colourPopup.OnColoursChanged += delegate
			{
				Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData()
					.RefreshPhotos();
			};
		};
		Singleton<UIPopupManager>.Instance.DisplayPopup(m_singleColourSelectPopup, data);
	}

	/// <summary>
	/// The name is read once when the popup opens. Each text change writes the new name, updates
	/// the name label and refreshes photos.
	/// </summary>
	private void RenameShip()
	{
		ShipUpgradeData sud = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData();
		string shipName = sud.GetShipName().GetString();
		UIPopupData data = new UIPopupData();
		data.PopupStartCallback += delegate(UIPopUp uip)
		{
			EditSingleStringPopup popup = uip.GetComponent<EditSingleStringPopup>();
			Debug.Log("Setting up popup!");
			popup.SetUp(shipName, Singleton<LanguageCatalogue>.Instance.GetNamedText("screen_spacecraft_heading_edit_shipname").GetProcessed(), 25, "keyboard_shipname", "keyboard_shipname_sub");
			popup.OnTextChange += delegate(string newText)
			{
				sud.SetShipName(newText);
				m_shipName.SetText(sud.GetShipName());
				sud.RefreshPhotos();
			};
		};
		Singleton<UIPopupManager>.Instance.DisplayPopup(m_changeTextPopup, data);
	}
}
