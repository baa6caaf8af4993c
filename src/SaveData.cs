/*
 * Holds a player's persistent campaign state: crew, currencies, gear stock, ship upgrades, mission
 * and champion progress, recent debriefings, hint timings and queued TV news items. The state is
 * serialized to JSON through the base saveable type. Mutators keep most histories bounded by
 * dropping their oldest entries. When a mission or champion is first completed, or a TV item is
 * added, they store snapshots of the current ship and crew. Mission completions also advance an
 * in-game counter, which later gives the number of missions played since a given one. Most
 * accessors replace a null collection with an empty one before use, because a deserialized field
 * can arrive as null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using JalreFen;
using UnityEngine;

/// <summary>
/// With opt-in member serialization, only members marked JsonProperty are written to or read from
/// the save; an unmarked field added here is silently not persisted.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class SaveData : GenericDataSaveable
{
    /// <summary>
    /// Active crew roster, kept sorted by primary role through AddCrewMember and RemoveCrewMember;
    /// snapshots for first completions and TV items are copied from this list.
    /// </summary>
    [JsonProperty]
    private List<CrewMemberData> m_allCrewMembers = new List<CrewMemberData>();

    [JsonProperty]
    private Dictionary<string, int> m_crewGearStockStorage = new Dictionary<string, int>(); //And ship upgrades, oh boy

    //Campaign missions completed
    [JsonProperty]
    private List<string> m_completedMissions = new List<string>();

    /// <summary>
    /// Times each mission reference has been completed, incremented on every completion, unlike
    /// m_completedMissions which records each reference once.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, int> m_missionCompletedCount = new Dictionary<string, int>();

    /// <summary>
    /// Value of m_missionCompletionCounter at the latest completion of each mission, read by
    /// GetNumMissionsSince.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, int> m_completedMissionTime = new Dictionary<string, int>();

    [JsonProperty]
    private List<string> m_encounteredChampions = new List<string>();

    /// <summary>
    /// Incremented on every encounter, while m_encounteredChampions holds each identifier once.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, int> m_encounteredChampionsCount = new Dictionary<string, int>();

    [JsonProperty]
    private List<string> m_defeatedChampions = new List<string>();

    //Hints shown
    [JsonProperty]
    private Dictionary<string, float> m_hintsShownForTime = new Dictionary<string, float>();

    [JsonProperty]
    private ShipUpgradeData m_shipUpgradeData = new ShipUpgradeData();

    #region WiP
    /// <summary>
    /// Capped at five entries by AddToRescuableList, and m_rescuedCrew at four by AddToRescuedList;
    /// in both the oldest entry is dropped first.
    /// </summary>
    [JsonProperty]
    private List<CrewMemberData> m_missingCrewMembersRescuable = new List<CrewMemberData>();

    [JsonProperty]
    private List<CrewMemberData> m_rescuedCrew = new List<CrewMemberData>();
    #endregion

    [JsonProperty]
    private List<string> m_previouslyImportedCrewNames = new List<string>();

    [JsonProperty]
    private GameplayStatistics m_stats = new GameplayStatistics();

    /// <summary>
    /// Category numbers that have just become available, held without duplicates until
    /// ClearCrewGearCategory or ClearShipUpgradeCategory removes them; the two bool flags below are
    /// separate persisted values.
    /// </summary>
    [JsonProperty]
    private List<int> m_recentlyUnlockedCrewGearCategories = new List<int>();

    [JsonProperty]
    private List<int> m_recentlyUnlockedShipUpgradeCategories = new List<int>();

    [JsonProperty]
    private List<SerialisedTVItem> m_currentTVItems = new List<SerialisedTVItem>();

    /// <summary>
    /// Rolling window of at most five debriefings with the oldest at index 0; GetHistoryOffset
    /// weights entries by this order.
    /// </summary>
    [JsonProperty]
    private List<DebriefingScreenController.DebriefingState> m_debriefingHistory = new List<DebriefingScreenController.DebriefingState>();

    /// <summary>
    /// Use count per initial ship name, capped at fifteen names by AddInitialShipName.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, int> m_previousInitialShipNames = new Dictionary<string, int>();

    /// <summary>
    /// One entry per first mission completion or first champion defeat, appended in the order they
    /// happen and never trimmed.
    /// </summary>
    [JsonProperty]
    private List<FirstCompletionDetails> m_allFirstCompletions = new List<FirstCompletionDetails>();

    [JsonProperty]
    private List<string> m_completedExtraTutorials = new List<string>();

    [JsonProperty]
    private int m_creditsCurrency;

    [JsonProperty]
    private int m_researchCurrency;

    [JsonProperty]
    private bool m_newCrewGearToDisplay;

    [JsonProperty]
    private bool m_newShipUpgradesToDisplay;

    //ingame calendar so all campaign events happen at relative to the last event, not real time
    [JsonProperty]
    private int m_missionCompletionCounter;
    [JsonProperty]
    private CampaignStory m_campaignStory;
    /// <summary>
    /// Record of a first completion; mission records set m_missionReference, while champion records
    /// set m_championReference and m_isChampionDefeat, so readers must check the flag to know which
    /// reference is filled.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [System.Serializable]
    public class FirstCompletionDetails
    {
        [JsonProperty]
        public string m_missionReference;

        [JsonProperty]
        public string m_championReference;

        [JsonProperty]
        public bool m_isChampionDefeat;

        [JsonProperty]
        public ShipUpgradeData m_shipUsedToComplete;

        [JsonProperty]
        public List<CrewMemberData> m_crewUsedToComplete;
    }

    /// <summary>
    /// A queued news item stored by catalogue identifier, with copies of the ship and optionally
    /// crew state taken when it was added, so the item can still show that state after the live
    /// data changes.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [System.Serializable]
    public class SerialisedTVItem
    {
        [JsonProperty]
        public string m_catalogueItemIdentifier;

        [JsonProperty]
        public ShipUpgradeData m_shipDataSubstitute;

        [JsonProperty]
        public CrewMemberData m_crewMemberDataSubstitute;

        [JsonProperty]
        public List<CrewMemberData> m_fullCrewDataSubstitute;

        [JsonProperty]
        public string m_championIdentifier;

        /// <summary>
        /// Decremented once per UpdateSerialisedTVItems call; RemoveExpiredTVItems drops the item
        /// once this reaches zero or below, so an expiry of 2 survives one update and is removable
        /// after the second.
        /// </summary>
        [JsonProperty]
        public int m_expiry;
        /// <summary>
        /// Only items that stored a full crew can produce a photo; all others return null. The
        /// texture pool is keyed by this item instance, and a render is requested only when nothing
        /// is associated yet. Repeat calls therefore reuse the existing texture instead of
        /// rendering again.
        /// </summary>
        public JalreFen.TexturePool.ActiveTexture GetShipAndCrewPhoto()
        {
            if (m_fullCrewDataSubstitute != null)
            {
                if (TexturePool.Instance.GetAssociatedTexture(this) == null)
                {
                    // Asks for a 512 by 256 render of the stored crew and ship, associated with
                    // this item so the following lookup can find it.
                    ShipAndCrewPhotoBooth.Instance.UpdateFor(m_fullCrewDataSubstitute, m_shipDataSubstitute, this, 512, 256);
                }

                return TexturePool.Instance.GetAssociatedTexture(this);
            }

            return null;
        }
    }

    /// <summary>
    /// Fills the save with large amounts of data built from the current game mode's campaign. It
    /// adds repeated crew entries, completes every mission, defeats every champion, adds TV items
    /// and debriefings, and writes one hundred hint and stock keys.
    /// </summary>
    public void Bloat()
    {
        CrewMemberData testCrew = new CrewMemberData();

        for (int i = 0; i < 10; i++)
        {
            // The same instance is added each time, and the list caps trim the results, so the
            // rescued list ends with four references and the rescuable list with five, all to one
            // object.
            AddToRescuedList(testCrew);
            AddToRescuableList(testCrew);
        }

        CampaignMissionData[] missions = CurrentGameState.Instance.GetCurrentGameMode().GetCampaignData().GetAllMissionData();

        foreach(CampaignMissionData mission in missions)
        {
            AddMissionCompleted(mission);

            // Only missions whose news item tests true add a TV item; because AddTVItem keeps five
            // items, only the last five such missions remain queued.
            if (mission.m_newsOnComplete)
            {
                AddTVItem(mission.m_newsOnComplete, null, null, 2, true);
            }
        }

        PhasmidChampionData[] champions = CurrentGameState.Instance.GetCurrentGameMode().GetCampaignData().GetAllChampions();

        foreach(PhasmidChampionData champ in champions)
        {
            AddChampionDefeated(champ);
        }

        DebriefingScreenController.DebriefingState testDs = new DebriefingScreenController.DebriefingState();
        testDs.m_deadCrew = new List<CrewMemberData>();
        for (int i = 0; i < 6; i++)
        {
            testDs.m_deadCrew.Add(new CrewMemberData());
        }

        // The same state object, with six dead crew, is added ten times; AddDebriefingHistory
        // trims this to five references to it.
        for (int i = 0; i < 10; i++)
        {
            AddDebriefingHistory(testDs);
        }

        // Keys are the strings "0" to "99", so calling this again overwrites the same entries
        // instead of adding more.
        for (int i = 0; i < 100; i++)
        {
            m_hintsShownForTime["" + i] = 5;
            m_crewGearStockStorage["" + i] = 1;
        }
    }

    /// <summary>
    /// Counts down every queued item's expiry by one without removing anything; removal is left to
    /// RemoveExpiredTVItems.
    /// </summary>
    public void UpdateSerialisedTVItems()
    {
        if (m_currentTVItems == null)
        {
            m_currentTVItems = new List<SerialisedTVItem>();
        }

        foreach (SerialisedTVItem item in m_currentTVItems)
        {
            item.m_expiry--;
        }
    }

    /// <summary>
    /// Expired items are gathered first and removed afterwards, because removing while enumerating
    /// the list would throw.
    /// </summary>
    public void RemoveExpiredTVItems()
    {
        if (m_currentTVItems == null)
        {
            m_currentTVItems = new List<SerialisedTVItem>();
        }

        List<SerialisedTVItem> toRemove = new List<SerialisedTVItem>();
        foreach (SerialisedTVItem item in m_currentTVItems)
        {
            if (item.m_expiry <= 0)
            {
                toRemove.Add(item);
            }
        }

        foreach (SerialisedTVItem item in toRemove)
        {
            // Removal stops while one item remains, so the queue is never emptied by expiry; for
            // example, with three items all expired, the first two are removed and the last is
            // kept.
            if (m_currentTVItems.Count <= 1)
            {
                break;
            }

            m_currentTVItems.Remove(item);
        }
    }

    public bool HasCompletedExtraTutorial(string tutorial)
    {
        if (m_completedExtraTutorials == null)
        {
            m_completedExtraTutorials = new List<string>();
        }

        return m_completedExtraTutorials.Contains(tutorial);
    }

    /// <summary>
    /// Adds even if already present; HasCompletedExtraTutorial uses Contains, so a duplicate entry
    /// does not change its result.
    /// </summary>
    public void SetExtraTutorialCompleted(string tutorial)
    {
        if (m_completedExtraTutorials == null)
        {
            m_completedExtraTutorials = new List<string>();
        }
        
        m_completedExtraTutorials.Add(tutorial);
    }

    /// <summary>
    /// Increments the use count for a name, then caps the dictionary at fifteen names. For example,
    /// adding a sixteenth distinct name raises Count to 16, and one entry is removed.
    /// </summary>
    public void AddInitialShipName(string i)
    {
        if (m_previousInitialShipNames == null)
        {
            m_previousInitialShipNames = new Dictionary<string, int>();
        }

        int count = 0;
        // TryGetValue leaves count at 0 when the name is new, so a first use stores 1.
        m_previousInitialShipNames.TryGetValue(i, out count);
        m_previousInitialShipNames[i] = count + 1;

        if (m_previousInitialShipNames.Count > 15) //Remove the oldest one
        {
            string firstKey = null;
            // Removes whichever key enumeration yields first; Dictionary does not promise an
            // enumeration order, so that entry is not guaranteed to be the one added earliest.
            foreach(KeyValuePair<string, int> kvp in m_previousInitialShipNames)
            {
                firstKey = kvp.Key;
                break;
            }

            if (firstKey != null)
            {
                m_previousInitialShipNames.Remove(firstKey);
            }
        }
    }

    public int GetNumberOfTimesInitialShipNameUsed(string i)
    {
        if (m_previousInitialShipNames == null)
        {
            m_previousInitialShipNames = new Dictionary<string, int>();
        }

        int count = 0;
        m_previousInitialShipNames.TryGetValue(i, out count);
        return count;
    }

    /// <summary>
    /// Appends the debriefing and trims from the front until at most five remain, so index 0 always
    /// holds the oldest kept entry.
    /// </summary>
    public void AddDebriefingHistory(DebriefingScreenController.DebriefingState ds)
    {
        if (m_debriefingHistory == null)
        {
            m_debriefingHistory = new List<DebriefingScreenController.DebriefingState>();
        }

        m_debriefingHistory.Add(ds);
        while (m_debriefingHistory.Count > 5)
        {
            m_debriefingHistory.RemoveAt(0);
        }
    }

    public int GetHistoryLength()
    {
        if (m_debriefingHistory == null)
        {
            m_debriefingHistory = new List<DebriefingScreenController.DebriefingState>();
        }

        return m_debriefingHistory.Count;
    }

    /// <summary>
    /// Counts entries whose mission was completed, within the five-entry window.
    /// </summary>
    public int GetWinsInHistory()
    {
        if (m_debriefingHistory == null)
        {
            m_debriefingHistory = new List<DebriefingScreenController.DebriefingState>();
        }

        int sumRes = 0;
        foreach (DebriefingScreenController.DebriefingState ds in m_debriefingHistory)
        {
            if (ds.m_missionComplete)
            {
                sumRes++;
            }
        }

        return sumRes;
    }

    public List<SerialisedTVItem> GetTVItems()
    {
        return m_currentTVItems;
    }

    /// <summary>
    /// Builds a news entry from a catalogue item. It always stores a copy of the current ship
    /// upgrades, and copies of the given crew member and of the whole roster only when requested.
    /// The queue is capped at five by dropping the oldest entry.
    /// </summary>
    public void AddTVItem(TVStudioCatalogueItem item, CrewMemberData crew = null, PhasmidChampionData pcd = null, int expiry = 1, bool storeFullCrew = false)
    {
        SerialisedTVItem i = new SerialisedTVItem();

        i.m_catalogueItemIdentifier = item.GetIdentifierName();

        if (pcd != null)
        {
            i.m_championIdentifier = pcd.GetUniqueIdentifier();
        }

        if (crew != null)
        {
            i.m_crewMemberDataSubstitute = new CrewMemberData(crew);
        }

        i.m_expiry = expiry;
        // A new ShipUpgradeData built from the current one is stored rather than the live
        // reference, and the crew copies below are built the same way.
        i.m_shipDataSubstitute = new ShipUpgradeData(m_shipUpgradeData);

        if (storeFullCrew)
        {
            i.m_fullCrewDataSubstitute = new List<CrewMemberData>();

            foreach(CrewMemberData cmd in m_allCrewMembers)
            {
                CrewMemberData copy = new CrewMemberData(cmd);
                i.m_fullCrewDataSubstitute.Add(copy);
            }
        }

        m_currentTVItems.Add(i);

        // Only one item is added per call, so removing a single item is enough to hold the limit.
        if (m_currentTVItems.Count > 5)
        {
            m_currentTVItems.RemoveAt(0);
        }
    }

    /// <summary>
    /// Removes every queued item whose identifier matches the catalogue item's, however many there
    /// are, regardless of expiry.
    /// </summary>
    public void RemoveTVItems(TVStudioCatalogueItem item)
    {
        List<SerialisedTVItem> toRemove = new List<SerialisedTVItem>();
        foreach (SerialisedTVItem s in m_currentTVItems)
        {
            if (s.m_catalogueItemIdentifier == item.GetIdentifierName())
            {
                toRemove.Add(s);
            }
        }

        foreach (SerialisedTVItem s in toRemove)
        {
            m_currentTVItems.Remove(s);
        }
    }

    /// <summary>
    /// Adds the category only if it is absent, so the list never holds duplicates and a single
    /// Remove in ClearCrewGearCategory clears it fully.
    /// </summary>
    public void UnlockCrewGear(int category)
    {
        if (m_recentlyUnlockedCrewGearCategories == null)
        {
            m_recentlyUnlockedCrewGearCategories = new List<int>();
        }

        if (!m_recentlyUnlockedCrewGearCategories.Contains(category))
        {
            m_recentlyUnlockedCrewGearCategories.Add(category);
        }
    }

    public void UnlockShipUpgrades(int category)
    {
        if (m_recentlyUnlockedShipUpgradeCategories == null)
        {
            m_recentlyUnlockedShipUpgradeCategories = new List<int>();
        }

        if (!m_recentlyUnlockedShipUpgradeCategories.Contains(category))
        {
            m_recentlyUnlockedShipUpgradeCategories.Add(category);
        }
    }

    /// <summary>
    /// Removing a category that is absent does nothing.
    /// </summary>
    public void ClearCrewGearCategory(int category)
    {
        if (m_recentlyUnlockedCrewGearCategories == null)
        {
            m_recentlyUnlockedCrewGearCategories = new List<int>();
        }

        m_recentlyUnlockedCrewGearCategories.Remove(category);
    }

    public void ClearShipUpgradeCategory(int category)
    {
        if (m_recentlyUnlockedShipUpgradeCategories == null)
        {
            m_recentlyUnlockedShipUpgradeCategories = new List<int>();
        }

        m_recentlyUnlockedShipUpgradeCategories.Remove(category);
    }

    public bool IsCrewGearCategoryUnlocked(int category)
    {
        if (m_recentlyUnlockedCrewGearCategories == null)
        {
            m_recentlyUnlockedCrewGearCategories = new List<int>();
        }

        return m_recentlyUnlockedCrewGearCategories.Contains(category);
    }

    public bool IsShipUpgradeCategoryUnlocked(int category)
    {
        if (m_recentlyUnlockedShipUpgradeCategories == null)
        {
            m_recentlyUnlockedShipUpgradeCategories = new List<int>();
        }

        return m_recentlyUnlockedShipUpgradeCategories.Contains(category);
    }

    public bool IsAnyCrewGearCategoryUnlocked()
    {
        if (m_recentlyUnlockedCrewGearCategories == null)
        {
            m_recentlyUnlockedCrewGearCategories = new List<int>();
        }

        return m_recentlyUnlockedCrewGearCategories.Count > 0;
    }

    public bool IsAnyShipUpgradeCategoryUnlocked()
    {
        if (m_recentlyUnlockedShipUpgradeCategories == null)
        {
            m_recentlyUnlockedShipUpgradeCategories = new List<int>();
        }

        return m_recentlyUnlockedShipUpgradeCategories.Count > 0;
    }

    /// <summary>
    /// Starts a new save with fresh ship upgrade data, patched and given new livery settings;
    /// ResetShip performs the same steps.
    /// </summary>
    public override void SetUpNew()
    {
        m_shipUpgradeData = new ShipUpgradeData();
        m_shipUpgradeData.SetUpNewOrPatch();
        m_shipUpgradeData.SetNewLiverySettings(false);
    }

    public GameplayStatistics GetStats()
    {
        if (m_stats == null)
        {
            m_stats = new GameplayStatistics();
        }
        return m_stats;
    }

    public List<string> GetPreviouslyImportedCrew()
    {
        if (m_previouslyImportedCrewNames == null)
        {
            m_previouslyImportedCrewNames = new List<string>();
        }

        return m_previouslyImportedCrewNames;
    }

    /// <summary>
    /// Records the crew member's hash name and keeps only the most recent hundred, dropping the
    /// oldest once a hundred and first is added.
    /// </summary>
    public void SetCrewMemberImported(CrewMemberData cmd)
    {
        if (m_previouslyImportedCrewNames == null)
        {
            m_previouslyImportedCrewNames = new List<string>();
        }

        m_previouslyImportedCrewNames.Add(cmd.GetHashName());

        if (m_previouslyImportedCrewNames.Count > 100)
        {
            m_previouslyImportedCrewNames.RemoveAt(0);
        }
    }

	public ShipUpgradeData GetShipUpgradeData()
	{
		return m_shipUpgradeData;
	}

    public void ResetShip()
    {
        m_shipUpgradeData = new ShipUpgradeData();
        m_shipUpgradeData.SetUpNewOrPatch();
        m_shipUpgradeData.SetNewLiverySettings(false);
    }

    public void AddTimeHintShownFor(string identifier, float time)
    {
        if (m_hintsShownForTime == null)
        {
            m_hintsShownForTime = new Dictionary<string, float>();
        }

        m_hintsShownForTime[identifier] = time;
    }

    /// <summary>
    /// Returns 0 for a hint never recorded, whether or not the dictionary existed.
    /// </summary>
    public float GetTimeHintShownFor(string identifier)
    {
        if (m_hintsShownForTime == null)
        {
            m_hintsShownForTime = new Dictionary<string, float>();
            return 0f;
        }

        float f = 0f;
        m_hintsShownForTime.TryGetValue(identifier, out f);
        return f;
    }

    /// <summary>
    /// Records the identifier once and increments its encounter count on every call; for example, a
    /// first encounter stores a count of 1 and adds the identifier, and a second raises the count
    /// to 2.
    /// </summary>
    public void AddChampionEncountered(PhasmidChampionData champ)
    {
        if (m_encounteredChampions == null)
        {
            m_encounteredChampions = new List<string>();
        }

        if (m_encounteredChampionsCount == null)
        {
            m_encounteredChampionsCount = new Dictionary<string, int>();
        }

        if (!m_encounteredChampions.Contains(champ.GetUniqueIdentifier()))
        {
            m_encounteredChampions.Add(champ.GetUniqueIdentifier());
        }

        int current = 0;
        m_encounteredChampionsCount.TryGetValue(champ.GetUniqueIdentifier(), out current);
        m_encounteredChampionsCount[champ.GetUniqueIdentifier()] = current + 1;
    }

    public int GetTimesChampionEncountered(PhasmidChampionData champ)
    {
        if (m_encounteredChampionsCount == null)
        {
            m_encounteredChampionsCount = new Dictionary<string, int>();
        }
        
        int current = 0;
        m_encounteredChampionsCount.TryGetValue(champ.GetUniqueIdentifier(), out current);
        return current;
    }

    /// <summary>
    /// Only the first defeat of a champion has any effect: it records the identifier and a
    /// first-completion snapshot. Later defeats of the same champion change nothing, so no defeat
    /// count is kept.
    /// </summary>
    public void AddChampionDefeated(PhasmidChampionData champ)
    {
        if (m_defeatedChampions == null)
        {
            m_defeatedChampions = new List<string>();
        }

        if (!m_defeatedChampions.Contains(champ.GetUniqueIdentifier()))
        {
            m_defeatedChampions.Add(champ.GetUniqueIdentifier());

            FirstCompletionDetails fcd = new FirstCompletionDetails();
            fcd.m_championReference = champ.GetUniqueIdentifier();
            fcd.m_isChampionDefeat = true;
            // Ship and crew are copied as they stand at the moment of defeat.
            fcd.m_shipUsedToComplete = new ShipUpgradeData(m_shipUpgradeData);

            fcd.m_crewUsedToComplete = new List<CrewMemberData>();
            foreach (CrewMemberData cmd in m_allCrewMembers)
            {
                fcd.m_crewUsedToComplete.Add(new CrewMemberData(cmd));
            }

            if (m_allFirstCompletions == null)
            {
                m_allFirstCompletions = new List<FirstCompletionDetails>();
            }
            m_allFirstCompletions.Add(fcd);
        }
    }

    public List<SaveData.FirstCompletionDetails> GetAllFirstCompletions()
    {
        return m_allFirstCompletions;
    }

    public bool HasChampionBeenDefeated(string identifier)
    {
        if (m_defeatedChampions == null)
        {
            m_defeatedChampions = new List<string>();
        }

        return m_defeatedChampions.Contains(identifier);
    }

    public bool HasChampionBeenEncountered(string identifier)
    {
        if (m_encounteredChampions == null)
        {
            m_encounteredChampions = new List<string>();
        }

        return m_encounteredChampions.Contains(identifier);
    }

    public int GetNumberOfDefeatedChampions()
    {
        if (m_defeatedChampions == null)
        {
            m_defeatedChampions = new List<string>();
        }

        return m_defeatedChampions.Count;
    }

    /// <summary>
    /// Turns the debriefing history into a value from -2 to 1. Each entry scores 4.1 for a
    /// completed mission or -2 for a failed one, -0.5 per dead crew member, and -5 if the ship was
    /// destroyed.
    /// </summary>
    public int GetHistoryOffset()
    {
        float curMod = 0.1f;
        float res = 0;
        foreach (DebriefingScreenController.DebriefingState ds in m_debriefingHistory)
        {
            float deadMod = -ds.m_deadCrew.Count * 0.5f;
            float shipMod = ds.m_shipDestroyed ? -5 : 0;
            float missionMod = ds.m_missionComplete ? 4.1f : -2;

            // The weight rises by 0.3 before each use, so five entries, oldest first, get weights
            // 0.4, 0.7, 1.0, 1.3 and 1.6, and newer results count for more.
            curMod += 0.3f;
            res += (missionMod + deadMod + shipMod) * curMod;
        }

        // Example: five clean wins give 4.1 × 5.0 = 20.5; divided by 5 this is 4.1, which floors
        // to 4 and clamps to 1. A single clean win gives 1.64, then 0.328, then 0. Flooring rounds
        // toward negative infinity, so -0.2 becomes -1.
        return Mathf.Clamp(Mathf.FloorToInt(res / 5), -2, 1);
    }

	/// <summary>
	/// Sums dead crew over the last historyMax debriefings. Example: with five entries and
	/// historyMax 3, indexes 2 to 4 are read. With historyMax 10 the start is -5, and negative
	/// indexes are skipped, so all five are read. With historyMax 0 or less the loop never runs and
	/// 0 is returned.
	/// </summary>
	public int GetCrewLossesInLastMissions(int historyMax)
    {
		int crewLosses = 0;
		if (m_debriefingHistory.Count > 0)
		{
			for (int x = m_debriefingHistory.Count - historyMax; x < m_debriefingHistory.Count; x++)
			{
				if (x >= 0)
				{
					crewLosses += m_debriefingHistory[x].m_deadCrew.Count;
				}
			}
		}
		return crewLosses;
    }

    /// <summary>
    /// Uses the same window as GetCrewLossesInLastMissions, adding one for each entry whose ship
    /// was destroyed.
    /// </summary>
    public int GetShipLossesInLastMissions(int historyMax)
    {
        int crewLosses = 0;
        if (m_debriefingHistory.Count > 0)
        {
            for (int x = m_debriefingHistory.Count - historyMax; x < m_debriefingHistory.Count; x++)
            {
                if (x >= 0)
                {
                    crewLosses += m_debriefingHistory[x].m_shipDestroyed ? 1 : 0;
                }
            }
        }
        return crewLosses;
    }

    /// <summary>
    /// Returns 0 for a null mission, or for a mission never completed.
    /// </summary>
    public int GetTimesCompleted(CampaignMissionData mission)
    {
        if (mission == null)
        {
            return 0;
        }

        int timesComp = 0;
        m_missionCompletedCount.TryGetValue(mission.m_uniqueReference, out timesComp);

        return timesComp;
    }

    /// <summary>
    /// Jumps the save past the tutorials. It sets each crew member's primary role XP to 2500,
    /// records the mission "C01_M02" as completed without a first-completion snapshot, marks
    /// "Tutorial3" done and resets the briefing screen.
    /// </summary>
    public void SetDebugSkipTutorials()
    {
        foreach (CrewMemberData cmd in GetAllCrew())
        {
            cmd.GetRolePrimary().SetXP(2500);
        }

        m_creditsCurrency = 2499;
        m_researchCurrency = 999;

        // The fields are set one below their targets and then raised through ModifyCredits and
        // ModifyResearch, so credits end at 2500, research ends at 1000, and each earned total in
        // the stats rises by 1.
        ModifyCredits(1);
        ModifyResearch(1);

        string missionId = "C01_M02";
        if (m_completedMissions == null)
        {
            m_completedMissions = new List<string>();
        }

        if (m_missionCompletedCount == null)
        {
            m_missionCompletedCount = new Dictionary<string, int>();
        }


        if (!m_completedMissions.Contains(missionId))
        {
            m_completedMissions.Add(missionId);
        }

        int current = 0;
        m_missionCompletedCount.TryGetValue(missionId, out current);
        m_missionCompletedCount[missionId] = current + 1;

        if (m_completedMissionTime == null)
        {
            m_completedMissionTime = new Dictionary<string, int>();
        }

        if (m_completedMissionTime == null)
        {
            m_completedMissionTime = new Dictionary<string, int>();
        }
        // Stamped and advanced the same way as in AddMissionCompleted, so the in-game calendar
        // stays consistent with normal completions.
        m_completedMissionTime[missionId] = m_missionCompletionCounter;
        m_missionCompletionCounter++;

        this.SetExtraTutorialCompleted("Tutorial3");

        BattleStationGameFlow.Instance.GetBriefingScreen().Reset();

    }

    /// <summary>
    /// Records a completion. The first completion of a mission also stores its reference and a
    /// snapshot of the ship and crew. Every completion increments the mission's count, stamps it
    /// with the current calendar value, and advances the calendar by one.
    /// </summary>
    public void AddMissionCompleted(CampaignMissionData mission)
    {
        if (m_completedMissions == null)
        {
            m_completedMissions = new List<string>();
        }

        if (m_missionCompletedCount == null)
        {
            m_missionCompletedCount = new Dictionary<string, int>();
        }

        
        if (!m_completedMissions.Contains(mission.m_uniqueReference))
        {
            m_completedMissions.Add(mission.m_uniqueReference);

            FirstCompletionDetails fcd = new FirstCompletionDetails();
            fcd.m_missionReference = mission.m_uniqueReference;
            fcd.m_shipUsedToComplete = new ShipUpgradeData(m_shipUpgradeData);

            fcd.m_crewUsedToComplete = new List<CrewMemberData>();
            foreach(CrewMemberData cmd in m_allCrewMembers)
            {
                fcd.m_crewUsedToComplete.Add(new CrewMemberData(cmd));
            }

            if (m_allFirstCompletions == null)
            {
                m_allFirstCompletions = new List<FirstCompletionDetails>();
            }
            m_allFirstCompletions.Add(fcd);
        }

        // TryGetValue leaves current at 0 for a mission with no count yet, so a first completion
        // stores 1.
        int current = 0;
        m_missionCompletedCount.TryGetValue(mission.m_uniqueReference, out current);
        m_missionCompletedCount[mission.m_uniqueReference] = current + 1;

        
        if (m_completedMissionTime == null)
        {
            m_completedMissionTime = new Dictionary<string, int>();
        }
        m_completedMissionTime[mission.m_uniqueReference] = m_missionCompletionCounter;
        m_missionCompletionCounter++;
    }

    /// <summary>
    /// Counts missions completed after this one's latest completion. Example: a mission completed
    /// when the counter was 3 is stamped 3, and the counter moves to 4, so this returns 0 right
    /// away. After two more completions the counter is 6 and it returns 2. A mission never
    /// completed returns int.MaxValue.
    /// </summary>
    public int GetNumMissionsSince(CampaignMissionData mission)
    {
        int lastCount = 0;
        if (m_completedMissionTime.TryGetValue(mission.m_uniqueReference, out lastCount))
        {
            return m_missionCompletionCounter - lastCount - 1;
        }

        return int.MaxValue;
    }

    public List<string> GetCompletedMissions()
    {
        if (m_completedMissions == null)
        {
            m_completedMissions = new List<string>();
        }

        return m_completedMissions;
    }

    /// <summary>
    /// Returns 0 for an item with no stored stock.
    /// </summary>
    public int GetNumberInStock(CrewEquipmentCatalogueItem item)
    {
        if (m_crewGearStockStorage == null)
        {
            m_crewGearStockStorage = new Dictionary<string, int>();
        }

        int current = 0;
        m_crewGearStockStorage.TryGetValue(item.GetIdentifierName(), out current);

        return current;
    }

    /// <summary>
    /// Adds stockModify, which may be negative, to the item's stored count, starting from 0 if none
    /// is stored. Items that cannot store extras are ignored entirely.
    /// </summary>
    public void ModifyStock(CrewEquipmentCatalogueItem item, int stockModify)
    {
        if (item.GetCanStoreExtras())
        {
            int current = 0;
            m_crewGearStockStorage.TryGetValue(item.GetIdentifierName(), out current);
            m_crewGearStockStorage[item.GetIdentifierName()] =  current + stockModify;
        }
    }

    /// <summary>
    /// Runs the same steps whatever the two version numbers are: ship upgrade data is created if
    /// missing and then patched.
    /// </summary>
    public override void Upgrade(int fromVersion, int toVersion)
    {
        if (m_shipUpgradeData == null)
        {
            m_shipUpgradeData = new ShipUpgradeData();
        }

        m_shipUpgradeData.SetUpNewOrPatch();

    }

    private void SortCrewOrder()
    {
        m_allCrewMembers.Sort(SortCrewFunction);
    }

    /// <summary>
    /// Orders crew by the position of their primary role in the game mode's required roles. A role
    /// absent from that list gets IndexOf -1, so such crew sort before all others. List.Sort is not
    /// stable, so crew with the same role may change order between sorts.
    /// </summary>
    public static int SortCrewFunction(CrewMemberData a, CrewMemberData b)
    {
        CrewRoleTypeData[] crewTypes = JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetRequiredRoles();

        List<CrewRoleTypeData> typeList = new List<CrewRoleTypeData>();
        typeList.AddRange(crewTypes);
        int a_coreRole = typeList.IndexOf(CrewRoleCatalogue.Instance.GetCrewRole(a.GetRolePrimary().GetRoleType()));
        int b_coreRole = typeList.IndexOf(CrewRoleCatalogue.Instance.GetCrewRole(b.GetRolePrimary().GetRoleType()));

        return a_coreRole - b_coreRole;
    }

    /// <summary>
    /// Re-sorts after every change, so the roster stays in role order for the snapshots and callers
    /// that read it.
    /// </summary>
    public void AddCrewMember(CrewMemberData cmd)
    {
        m_allCrewMembers.Add(cmd);
        SortCrewOrder();
    }

    public void RemoveCrewMember(CrewMemberData cmd)
    {
        m_allCrewMembers.Remove(cmd);
        SortCrewOrder();
    }

    /// <summary>
    /// Appends, then drops the oldest entry once there are more than five; AddToRescuedList below
    /// does the same with a limit of four.
    /// </summary>
    public void AddToRescuableList(CrewMemberData cmd)
    {
        m_missingCrewMembersRescuable.Add(cmd);

        if (m_missingCrewMembersRescuable.Count >5)
        {
            m_missingCrewMembersRescuable.RemoveAt(0);
        }
    }

    public void RemoveFromRescuableList(CrewMemberData cmd)
    {
        m_missingCrewMembersRescuable.Remove(cmd);
    }

    public void AddToRescuedList(CrewMemberData cmd)
    {
        m_rescuedCrew.Add(cmd);

        if (m_rescuedCrew.Count > 4)
        {
            m_rescuedCrew.RemoveAt(0);
        }
    }

    public void RemoveFromRescuedList(CrewMemberData cmd)
    {
        m_rescuedCrew.Remove(cmd);
    }

    public List<CrewMemberData> GetRescuableList()
    {
        return m_missingCrewMembersRescuable;
    }

    public List<CrewMemberData> GetRescuedList()
    {
        return m_rescuedCrew;
    }

    public List<CrewMemberData> GetAllCrew()
    {
        return m_allCrewMembers;
    }

    public int GetCredits()
    {
        return m_creditsCurrency;
    }

    /// <summary>
    /// Positive amounts also add to the stats' total credits earned, while spending (a negative
    /// amount) changes only the balance; ModifyResearch below follows the same rule.
    /// </summary>
    public void ModifyCredits(int mod)
    {
        m_creditsCurrency += mod;

        if (mod > 0)
        {
            GetStats().GetTotalCreditsEarnt().IncrementBy(mod);
        }
    }

    public void ClearCrew()
    {
        m_allCrewMembers.Clear();
    }

    public int GetResearch()
    {
        return m_researchCurrency;
    }

    public void ModifyResearch(int mod)
    {
        m_researchCurrency += mod;

        if (mod > 0)
        {
            GetStats().GetTotalResearchEarnt().IncrementBy(mod);
        }
    }
}
