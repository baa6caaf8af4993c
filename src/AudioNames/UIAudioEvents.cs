/*
 * Gathers UI audio names as string constants and lazily caches the matching voice parameter
 * objects from WingroveRoot. Names in Events are plain consts, while each name in VoiceParameters
 * is paired with a static field and an accessor. On first use the accessor asks
 * WingroveRoot.Instance for the parameter, and on later calls it returns the stored object. The
 * Wingrove root instance must therefore be reachable by the time an accessor is first called.
 */
using WingroveAudio;

namespace AudioNames
{
    public static class UIAudioEvents
    {
        /// <summary>
        /// Each parameter follows the same three-part pattern of name constant, private static
        /// cache field and public accessor, so a new parameter needs all three.
        /// </summary>
        public static class VoiceParameters
        {
            public const string XpLevelProgress = "XP_LEVEL_PROGRESS";

            /// <summary>
            /// Static and never cleared in this class, so the first object fetched is kept for the
            /// rest of the program's lifetime.
            /// </summary>
            static VoiceParameter CacheVal_XpLevelProgress_Internal;

            public static VoiceParameter CacheVal_XpLevelProgress()
            {
                // If GetVoiceParameter returns null, the field stays null and the lookup repeats
                // on every later call until one returns an object.
                if (CacheVal_XpLevelProgress_Internal == null)
                {
                    // If WingroveRoot.Instance is null at this point, the member access throws a
                    // NullReferenceException.
                    CacheVal_XpLevelProgress_Internal = WingroveRoot.Instance.GetVoiceParameter(XpLevelProgress);
                }

                return CacheVal_XpLevelProgress_Internal;
            }

            public const string ButtonholdProgress = "BUTTONHOLD_PROGRESS";

            static VoiceParameter CacheVal_ButtonholdProgress_Internal;

            /// <summary>
            /// Uses the same lazy lookup as the XP parameter, keyed by ButtonholdProgress instead.
            /// </summary>
            public static VoiceParameter CacheVal_ButtonholdProgress()
            {
                if (CacheVal_ButtonholdProgress_Internal == null)
                {
                    CacheVal_ButtonholdProgress_Internal = WingroveRoot.Instance.GetVoiceParameter(ButtonholdProgress);
                }

                return CacheVal_ButtonholdProgress_Internal;
            }
        }

        /// <summary>
        /// Plain const names with no cached lookups; their values are compiled into callers, so
        /// changing a string requires rebuilding those callers.
        /// </summary>
        public static class Events
        {
            public const string ClickSelectCrew = "CLICK_SELECT_CREW";

            public const string ClickDeselectCrew = "CLICK_DESELECT_CREW";

            public const string TaggingComplete = "TAGGING_COMPLETE";

            public const string TaggingStart = "TAGGING_START";

            public const string TaggingStop = "TAGGING_STOP";

            public const string ButtonDown = "BUTTON_DOWN";

            public const string ButtonUp = "BUTTON_UP";

            public const string ButtonClick = "BUTTON_CLICK";

            public const string EquipCrewGear = "EQUIP_CREW_GEAR";

            public const string EquipCrewGearBoots = "EQUIP_CREW_GEAR_BOOTS";

            public const string ShipUpgradeInstall = "SHIP_UPGRADE_INSTALL";

            public const string DebriefObjectiveComplete = "DEBRIEF_OBJECTIVE_COMPLETE";

            public const string DebriefObjectiveFail = "DEBRIEF_OBJECTIVE_FAIL";

            public const string InmissionObjectiveComplete = "INMISSION_OBJECTIVE_COMPLETE";

            public const string InmissionObjectiveFail = "INMISSION_OBJECTIVE_FAIL";

            public const string DebriefShipDestroyed = "DEBRIEF_SHIP_DESTROYED";

            public const string DebriefShipRepaired = "DEBRIEF_SHIP_REPAIRED";

            public const string LightElementAppear = "LIGHT_ELEMENT_APPEAR";

            public const string HeavyElementAppear = "HEAVY_ELEMENT_APPEAR";

            public const string LightElementHide = "LIGHT_ELEMENT_HIDE";

            public const string HeavyElementHide = "HEAVY_ELEMENT_HIDE";

            public const string WheelspinStart = "WHEELSPIN_START";

            public const string WheelspinEnd = "WHEELSPIN_END";

            public const string DebriefCrewSurvive = "DEBRIEF_CREW_SURVIVE";

            public const string DebriefCrewDead = "DEBRIEF_CREW_DEAD";

            /// <summary>
            /// Counter sounds come as Start/End pairs for each resource and direction, four pairs
            /// in all: research and credits, each going up and down.
            /// </summary>
            public const string CounterResearchUpStart = "COUNTER_RESEARCH_UP_START";

            public const string CounterResearchUpEnd = "COUNTER_RESEARCH_UP_END";

            public const string CounterCreditsUpStart = "COUNTER_CREDITS_UP_START";

            public const string CounterCreditsUpEnd = "COUNTER_CREDITS_UP_END";

            public const string CounterResearchDownStart = "COUNTER_RESEARCH_DOWN_START";

            public const string CounterResearchDownEnd = "COUNTER_RESEARCH_DOWN_END";

            public const string CounterCreditsDownStart = "COUNTER_CREDITS_DOWN_START";

            public const string CounterCreditsDownEnd = "COUNTER_CREDITS_DOWN_END";

            public const string DebriefCrewLevelup = "DEBRIEF_CREW_LEVELUP";

            public const string DebriefCrewXpupStart = "DEBRIEF_CREW_XPUP_START";

            public const string DebriefCrewXpupEnd = "DEBRIEF_CREW_XPUP_END";

            /// <summary>
            /// Unlike the Start/End pairs, the hold-down set has three names: Start, Stop and
            /// Complete.
            /// </summary>
            public const string HolddownButtonStart = "HOLDDOWN_BUTTON_START";

            public const string HolddownButtonStop = "HOLDDOWN_BUTTON_STOP";

            public const string HolddownButtonComplete = "HOLDDOWN_BUTTON_COMPLETE";

            public const string ReactorSystemAddPower = "REACTOR_SYSTEM_ADD_POWER";

            public const string ReactorSystemRemovePower = "REACTOR_SYSTEM_REMOVE_POWER";

            public const string ReactorSystemUnable = "REACTOR_SYSTEM_UNABLE";

            public const string UiSmallObjectiveComplete = "UI_SMALL_OBJECTIVE_COMPLETE";

            public const string UiTopbarHintAppear = "UI_TOPBAR_HINT_APPEAR";
        }
    }
}
