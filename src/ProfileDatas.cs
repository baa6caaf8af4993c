/*
 * Defines the save-profile records that Newtonsoft.Json persists in opt-in mode, so only fields
 * marked [JsonProperty] are written or read. CampaignStory keeps a log of missions: StartMission
 * snapshots ship, crew, credits and research from the SaveTypeAccess singleton into a new
 * MissionStory, later events append to the newest story, and MissionEnd records the debriefing
 * outcome. The statistics classes hold IntegerStat counters that are created on first access, so a
 * save that lacks a field still hands back a usable counter. GenericDataSaveable is an abstract
 * base that stores a save version, installed DLC names and a timestamp refreshed on every
 * serialization. StartMission must run before AddEvent or MissionEnd, because both index the last
 * list entry and throw on an empty list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using System.Runtime.Serialization;
using JalreFen;

[JsonObject(MemberSerialization.OptIn)]
public class CampaignStory
{
    /// <summary>
    /// One entry per started mission, in start order; the last entry is the current mission that
    /// AddEvent and MissionEnd write to.
    /// </summary>
    [JsonProperty]
    private List<MissionStory> m_missionStories = new List<MissionStory>();

    [JsonObject(MemberSerialization.OptIn)]
    public class MissionStartState
    {
        [JsonProperty]
        private ShipUpgradeData m_shipData;
        [JsonProperty]
        private int m_shipValue;
        [JsonProperty]
        private List<CrewMemberData> m_crewData;
        [JsonProperty]
        private int m_crewEquipmentValue;
        [JsonProperty]
        private int m_credits;
        [JsonProperty]
        private int m_creditsTotalEarnt;
        [JsonProperty]
        private int m_research;

        /// <summary>
        /// Builds a new ShipUpgradeData and a new CrewMemberData for each crew member from the live
        /// campaign data, then reads the plain numbers at this moment; it is called from the
        /// MissionStory constructor at mission start.
        /// </summary>
        public void SetUp()
        {
            m_shipData = new ShipUpgradeData(Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData());
            m_crewData = new List<CrewMemberData>();
            var crew = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetAllCrew();
            for(int i = 0; i < crew.Count; i++)
            {
                m_crewData.Add(new CrewMemberData(crew[i]));
            }
            // Read from the live upgrade data rather than from m_shipData, so it reflects the
            // value at the moment SetUp runs.
            m_shipValue = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData().GetCurrentValue();
            m_credits = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetCredits();
            m_creditsTotalEarnt = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetStats().GetTotalCreditsEarnt().Get();
            m_research = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetResearch();
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class MissionEndState
    {
        [JsonProperty]
        private int m_crewDeaths;
        [JsonProperty]
        private int m_miaCrew;
        [JsonProperty]
        private bool m_shipLost;
        [JsonProperty]
        private bool m_missionComplete;


        /// <summary>
        /// Leaves all fields at their defaults and gives the JSON deserializer a constructor to
        /// create the object with before it fills the fields.
        /// </summary>
        public MissionEndState()
        {

        }

        /// <summary>
        /// Only the counts of dead and missing crew are kept, so which crew members were lost is
        /// not recoverable from the saved state.
        /// </summary>
        public MissionEndState(DebriefingScreenController.DebriefingState ds)
        {
            m_crewDeaths = ds.m_deadCrew.Count;
            m_miaCrew = ds.m_missingCrew.Count;
            m_shipLost = ds.m_shipDestroyed;
            m_missionComplete = ds.m_missionComplete;
        }
    }

    /// <summary>
    /// Newtonsoft writes enums as their numeric value unless a string converter is configured, so
    /// inserting or reordering members would change what stored events decode to; add new members
    /// at the end.
    /// </summary>
    public enum MissionStoryEventType
    {
        Start,
        ChangeSector,
        EnemySpawnsBalance,
        EnemySpawnsHangaround,
        CrewmemberIncapacitated,
        CrewmemberDeath,
        CrewmemberRevive,
        PhasmidBoardersBoard,
        ReactorSubcritical,
        ReactorCritical,
        ObjectivesComplete,
        ObjectivesFailed,
        SetToAbort,
        NoLongerAborting,
        MiscEvent,
        BreakEvent,
        Champion,
        End
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class MissionStoryEvent
    {
        [JsonProperty]
        private float m_balanceMeter;
        [JsonProperty]
        private string m_eventName;
        [JsonProperty]
        private string m_eventDetails;
        [JsonProperty]
        private MissionStoryEventType m_storyEventType;
        [JsonProperty]
        private float m_missionTime;

        /// <summary>
        /// Mission time and balance meter are not set here; MissionStory.AddEvent stamps them
        /// through SetDetails when the event is logged.
        /// </summary>
        public MissionStoryEvent(string eventName, string details, MissionStoryEventType type)
        {
            m_eventName = eventName;
            m_eventDetails = details;
            m_storyEventType = type;
        }

        public MissionStoryEvent()
        {

        }

        /// <summary>
        /// Time.time is Unity's seconds since the game started, not since the mission started, so
        /// mission-relative times come from subtracting the Start event's m_missionTime, for
        /// example 130.5 minus 100.0 gives 30.5 seconds into the mission.
        /// </summary>
        public void SetDetails()
        {
            m_missionTime = Time.time;
            m_balanceMeter = Singleton<BalanceReactionState>.Instance.GetDifficultyAdjust01();
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class MissionStory
    {
        [JsonProperty]
        private string m_missionReference;
        [JsonProperty]
        private int m_difficulty;
        /// <summary>
        /// Taken from the campaign's history offset when the story is created, kept separately from
        /// the difficulty setting index.
        /// </summary>
        [JsonProperty]
        private int m_historyOffsetDifficulty;
        [JsonProperty]
        private MissionStartState m_startState;
        [JsonProperty]
        private MissionEndState m_endState;
        [JsonProperty]
        private List<MissionStoryEvent> m_events = new List<MissionStoryEvent>();

        /// <summary>
        /// The start snapshot is taken right away, so the story must be created at mission start,
        /// before any credits, crew or ship changes of that mission.
        /// </summary>
        public MissionStory(string missionReference, int difficulty, int historyOffset)
        {
            m_difficulty = difficulty;
            m_historyOffsetDifficulty = historyOffset;
            m_missionReference = missionReference;
            m_startState = new MissionStartState();
            m_startState.SetUp();
        }

        /// <summary>
        /// Used by deserialization; m_startState and m_endState stay null unless the JSON supplies
        /// them.
        /// </summary>
        public MissionStory()
        {

        }

        /// <summary>
        /// Overwrites any time and balance values already on the event with the current ones, then
        /// appends, so the events list stays in the order they were logged.
        /// </summary>
        public void AddEvent(MissionStoryEvent mse)
        {
            mse.SetDetails();
            m_events.Add(mse);
        }

        /// <summary>
        /// Replaces any earlier end state, so calling this twice keeps only the second outcome.
        /// </summary>
        public void MissionEnd(DebriefingScreenController.DebriefingState ds)
        {
            m_endState = new MissionEndState(ds);
        }
    }

    /// <summary>
    /// Re-creates the list if it is null, for example when a loaded save held null for it, so that
    /// the Add below cannot fail.
    /// </summary>
    public void StartMission()
    {
        if (m_missionStories == null)
        {
            m_missionStories = new List<MissionStory>();
        }
        var ms = new MissionStory(JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentMissionData().m_campaignMissionData.m_uniqueReference,
            JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetDifficultySettings().GetCurrentDifficultySettingIndex(0),
            JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetHistoryOffset()
            );
        m_missionStories.Add(ms);
        // Goes through the outer AddEvent, which targets the last story, so it lands on the story
        // added just above.
        var mse = new MissionStoryEvent("Start", "Start", MissionStoryEventType.Start);
        AddEvent(mse);
    }

    /// <summary>
    /// Always writes to the most recent mission; with no missions started, Count - 1 is -1 and the
    /// indexer throws.
    /// </summary>
    public void AddEvent(MissionStoryEvent mse)
    {
        m_missionStories[m_missionStories.Count - 1].AddEvent(mse);
    }

    public void MissionEnd(DebriefingScreenController.DebriefingState endState)
    {
        m_missionStories[m_missionStories.Count - 1].MissionEnd(endState);
    }
}

/// <summary>
/// A mutable int wrapper with no bounds: Decrement from 0 gives -1, and in C#'s default unchecked
/// context IncrementBy past int.MaxValue wraps to a negative value.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class IntegerStat
{
    [JsonProperty]
    private int m_stat;

    public int Get()
    {
        return m_stat;
    }

    public void Set(int val)
    {
        m_stat = val;
    }

    public void Increment()
    {
        m_stat += 1;
    }

    public void Decrement()
    {
        m_stat -= 1;
    }

    public void IncrementBy(int amt)
    {
        m_stat += amt;
    }

    public void DecrementBy(int amt)
    {
        m_stat -= amt;
    }
}

/// <summary>
/// Every counter field stays null until its getter is first called; getters create it on demand, so
/// counters never touched can be saved as null and saves without a field still load.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class GameplayStatistics
{
    [JsonProperty]
    private IntegerStat m_CrewMembersDead;
    [JsonProperty]
    private IntegerStat m_CrewRecovered;
    [JsonProperty]
    private IntegerStat m_CrewJettisoned;
    [JsonProperty]
    private IntegerStat m_CrewExtinguished;
    [JsonProperty]
    private IntegerStat m_EnemiesJettisoned;
    [JsonProperty]
    private IntegerStat m_CrewTotalXPEarnt;
    [JsonProperty]
    private IntegerStat m_TotalCreditsEarnt;
    [JsonProperty]
    private IntegerStat m_TotalResearchEarnt;
    [JsonProperty]
    private IntegerStat m_ShipsLost;
    [JsonProperty]
    private IntegerStat m_FiresStarted;
    [JsonProperty]
    private IntegerStat m_JumpsCompleted;
    [JsonProperty]
    private IntegerStat m_EnemyShipsDestroyed;
    [JsonProperty]
    private IntegerStat m_EnemyBoardersKilled;
    [JsonProperty]
    private IntegerStat m_MissionsSuccessful;
    [JsonProperty]
    private IntegerStat m_MissionsFailed;

    /// <summary>
    /// The same pattern is used by every getter below: create an IntegerStat at 0 if the field is
    /// null, then return that same instance so callers change the stored counter directly.
    /// </summary>
    public IntegerStat GetCrewMembersDead()
    {
        if (m_CrewMembersDead == null)
        {
            m_CrewMembersDead = new IntegerStat();
        }
        return m_CrewMembersDead;
    }

    public IntegerStat GetCrewRecovered()
    {
        if (m_CrewRecovered == null)
        {
            m_CrewRecovered = new IntegerStat();
        }
        return m_CrewRecovered;
    }

    public IntegerStat GetCrewJettisoned()
    {
        if (m_CrewJettisoned == null)
        {
            m_CrewJettisoned = new IntegerStat();
        }
        return m_CrewJettisoned;
    }

    public IntegerStat GetCrewExtinguished()
    {
        if (m_CrewExtinguished == null)
        {
            m_CrewExtinguished = new IntegerStat();
        }
        return m_CrewExtinguished;
    }

    public IntegerStat GetEnemiesJettisoned()
    {
        if (m_EnemiesJettisoned == null)
        {
            m_EnemiesJettisoned = new IntegerStat();
        }
        return m_EnemiesJettisoned;
    }

    public IntegerStat GetCrewTotalXPEarnt()
    {
        if (m_CrewTotalXPEarnt == null)
        {
            m_CrewTotalXPEarnt = new IntegerStat();
        }
        return m_CrewTotalXPEarnt;
    }

    public IntegerStat GetTotalCreditsEarnt()
    {
        if (m_TotalCreditsEarnt == null)
        {
            m_TotalCreditsEarnt = new IntegerStat();
        }
        return m_TotalCreditsEarnt;
    }

    public IntegerStat GetTotalResearchEarnt()
    {
        if (m_TotalResearchEarnt == null)
        {
            m_TotalResearchEarnt = new IntegerStat();
        }
        return m_TotalResearchEarnt;
    }

    public IntegerStat GetShipsLost()
    {
        if (m_ShipsLost == null)
        {
            m_ShipsLost = new IntegerStat();
        }
        return m_ShipsLost;
    }

    public IntegerStat GetFiresStarted()
    {
        if (m_FiresStarted == null)
        {
            m_FiresStarted = new IntegerStat();
        }
        return m_FiresStarted;
    }

    public IntegerStat GetJumpsCompleted()
    {
        if (m_JumpsCompleted == null)
        {
            m_JumpsCompleted = new IntegerStat();
        }
        return m_JumpsCompleted;
    }

    public IntegerStat GetEnemyShipsDestroyed()
    {
        if (m_EnemyShipsDestroyed == null)
        {
            m_EnemyShipsDestroyed = new IntegerStat();
        }
        return m_EnemyShipsDestroyed;
    }

    public IntegerStat GetEnemyBoardersKilled()
    {
        if (m_EnemyBoardersKilled == null)
        {
            m_EnemyBoardersKilled = new IntegerStat();
        }
        return m_EnemyBoardersKilled;
    }

    public IntegerStat GetMissionsSuccessful()
    {
        if (m_MissionsSuccessful == null)
        {
            m_MissionsSuccessful = new IntegerStat();
        }
        return m_MissionsSuccessful;
    }

    public IntegerStat GetMissionsFailed()
    {
        if (m_MissionsFailed == null)
        {
            m_MissionsFailed = new IntegerStat();
        }
        return m_MissionsFailed;
    }
}

/// <summary>
/// Same lazy counters as GameplayStatistics, limited to the subset tracked per crew member.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class CrewmemberStatistics
{
    [JsonProperty]
    private IntegerStat m_FiresExtinguished;
    [JsonProperty]
    private IntegerStat m_EnemyShipsDestroyed;
    [JsonProperty]
    private IntegerStat m_EnemyBoardersKilled;
    [JsonProperty]
    private IntegerStat m_MissionsSuccessful;
    [JsonProperty]
    private IntegerStat m_MissionsFailed;

    public IntegerStat GetFiresExtinguished()
    {
        if (m_FiresExtinguished == null)
        {
            m_FiresExtinguished = new IntegerStat();
        }
        return m_FiresExtinguished;
    }

    public IntegerStat GetEnemyShipsDestroyed()
    {
        if (m_EnemyShipsDestroyed == null)
        {
            m_EnemyShipsDestroyed = new IntegerStat();
        }
        return m_EnemyShipsDestroyed;
    }

    public IntegerStat GetEnemyBoardersKilled()
    {
        if (m_EnemyBoardersKilled == null)
        {
            m_EnemyBoardersKilled = new IntegerStat();
        }
        return m_EnemyBoardersKilled;
    }

    public IntegerStat GetMissionsSuccessful()
    {
        if (m_MissionsSuccessful == null)
        {
            m_MissionsSuccessful = new IntegerStat();
        }
        return m_MissionsSuccessful;
    }

    public IntegerStat GetMissionsFailed()
    {
        if (m_MissionsFailed == null)
        {
            m_MissionsFailed = new IntegerStat();
        }
        return m_MissionsFailed;
    }
}

/// <summary>
/// Only mission success and failure counters, created lazily in the same way.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class PlayerShipStatistics
{
    [JsonProperty]
    private IntegerStat m_MissionsSuccessful;
    [JsonProperty]
    private IntegerStat m_MissionsFailed;

    public IntegerStat GetMissionsSuccessful()
    {
        if (m_MissionsSuccessful == null)
        {
            m_MissionsSuccessful = new IntegerStat();
        } 
        return m_MissionsSuccessful;
    }

    public IntegerStat GetMissionsFailed()
    {
        if (m_MissionsFailed == null)
        {
            m_MissionsFailed = new IntegerStat();
        }
        return m_MissionsFailed;
    }
}

/// <summary>
/// Subclasses supply fresh-data setup and version migration; this base only stores the version, DLC
/// list and save time shared by all saveable records.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public abstract class GenericDataSaveable
{
    [JsonProperty]
    private int m_versionNumberSaveGame;
    [JsonProperty]
    private string[] m_dlcsInstalled;
    [JsonProperty]
    private DateTime m_saveTime;

    public abstract void SetUpNew();
    public abstract void Upgrade(int fromVersion, int toVersion);

    /// <summary>
    /// Newtonsoft calls [OnSerializing] methods just before writing the object, so the saved
    /// m_saveTime is the local clock time at the moment of writing, not when the data last changed.
    /// </summary>
    [OnSerializing]
    private void OnSerializingMethod(StreamingContext context)
    {
        m_saveTime = DateTime.Now;
    }

    /// <summary>
    /// The array reference is stored as passed, and both values are written with the next
    /// serialization.
    /// </summary>
    public void SetVersionNumberDLCs(int versionNumber, string[] dlcs)
    {
        m_dlcsInstalled = dlcs;
        m_versionNumberSaveGame = versionNumber;
    }

    /// <summary>
    /// Virtual so a subclass can report a version other than the stored one.
    /// </summary>
    public virtual int GetVersionNumber()
    {
        return m_versionNumberSaveGame;
    }

    public DateTime GetSaveTime()
    {
        return m_saveTime;
    }
}
