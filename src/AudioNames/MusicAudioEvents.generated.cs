/*
 * Gives C# names to the string keys of music events and global parameters in the WingroveAudio
 * system. Each global parameter is lazily fetched from WingroveRoot.Instance on first use and then
 * reused from a static field. Events are plain string constants that callers send themselves.
 * There are no voice parameters in this set.
 */
namespace AudioNames {
	public static class MusicAudioEvents {
		/// <summary>
		/// Uses the same name, cache field and accessor triple as the sound-effect parameters.
		/// These keys are separate strings, so a cache here never holds a sound-effect parameter.
		/// </summary>
		public static class GlobalParameters {
			public const string ReactorSubcriticalProgress = "REACTOR_SUBCRITICAL_PROGRESS";
			/// <summary>
			/// Null until the first lookup returns an object. It is private, because it has no
			/// access modifier.
			/// </summary>
			static WingroveAudio.GlobalParameter CacheVal_ReactorSubcriticalProgress_Internal = null;
			public const string MothershipDestroyProgress = "MOTHERSHIP_DESTROY_PROGRESS";
			static WingroveAudio.GlobalParameter CacheVal_MothershipDestroyProgress_Internal = null;
			public const string FinalMissionMusic = "FINAL_MISSION_MUSIC";
			static WingroveAudio.GlobalParameter CacheVal_FinalMissionMusic_Internal = null;
			public const string BattlestationFilter = "BATTLESTATION_FILTER";
			static WingroveAudio.GlobalParameter CacheVal_BattlestationFilter_Internal = null;
		#pragma warning disable 109

			/// <summary>
			/// The first call looks up "REACTOR_SUBCRITICAL_PROGRESS" via WingroveRoot.Instance and
			/// stores the result. Each later call returns that stored reference.
			/// </summary>
			public static WingroveAudio.GlobalParameter CacheVal_ReactorSubcriticalProgress () {
				if (CacheVal_ReactorSubcriticalProgress_Internal == null) {
					// WingroveRoot.Instance must exist when this first runs. After a non-null
					// result is stored, the field is never refreshed.
					CacheVal_ReactorSubcriticalProgress_Internal = WingroveAudio.WingroveRoot.Instance.GetGlobalParameter (MusicAudioEvents.GlobalParameters.ReactorSubcriticalProgress);
				}
				return CacheVal_ReactorSubcriticalProgress_Internal;
			}
			/// <summary>
			/// Same lazy pattern for "MOTHERSHIP_DESTROY_PROGRESS". A null result is not kept, so
			/// the lookup repeats until it succeeds.
			/// </summary>
			public static WingroveAudio.GlobalParameter CacheVal_MothershipDestroyProgress () {
				if (CacheVal_MothershipDestroyProgress_Internal == null) {
					CacheVal_MothershipDestroyProgress_Internal = WingroveAudio.WingroveRoot.Instance.GetGlobalParameter (MusicAudioEvents.GlobalParameters.MothershipDestroyProgress);
				}
				return CacheVal_MothershipDestroyProgress_Internal;
			}
			/// <summary>
			/// Same lazy pattern for "FINAL_MISSION_MUSIC": one lookup, then a shared cached
			/// object.
			/// </summary>
			public static WingroveAudio.GlobalParameter CacheVal_FinalMissionMusic () {
				if (CacheVal_FinalMissionMusic_Internal == null) {
					CacheVal_FinalMissionMusic_Internal = WingroveAudio.WingroveRoot.Instance.GetGlobalParameter (MusicAudioEvents.GlobalParameters.FinalMissionMusic);
				}
				return CacheVal_FinalMissionMusic_Internal;
			}
			/// <summary>
			/// Same lazy pattern for "BATTLESTATION_FILTER". Every caller after the first receives
			/// the same object.
			/// </summary>
			public static WingroveAudio.GlobalParameter CacheVal_BattlestationFilter () {
				if (CacheVal_BattlestationFilter_Internal == null) {
					CacheVal_BattlestationFilter_Internal = WingroveAudio.WingroveRoot.Instance.GetGlobalParameter (MusicAudioEvents.GlobalParameters.BattlestationFilter);
				}
				return CacheVal_BattlestationFilter_Internal;
			}
		#pragma warning restore 109
		}
		/// <summary>
		/// Contains only names, with no lookups or caching. Any pairing, such as a start name with
		/// its stop name, is left to callers.
		/// </summary>
		public static class Events {
			public const string MusicReactorSubcritical = "MUSIC_REACTOR_SUBCRITICAL";
			/// <summary>
			/// "STOP_MUSIC" and "STOP_MUSIC_FAST" are separate keys. Callers choose between them,
			/// and nothing here picks one for them.
			/// </summary>
			public const string StopMusic = "STOP_MUSIC";
			public const string StopMusicFast = "STOP_MUSIC_FAST";
			public const string MusicFightersLight = "MUSIC_FIGHTERS_LIGHT";
			public const string MusicAmbientStandard = "MUSIC_AMBIENT_STANDARD";
			public const string MusicFightersHeavy = "MUSIC_FIGHTERS_HEAVY";
			public const string MusicReactorCritical = "MUSIC_REACTOR_CRITICAL";
			public const string BattlestationMusicStart = "BATTLESTATION_MUSIC_START";
			public const string BattlestationMusicStop = "BATTLESTATION_MUSIC_STOP";
			public const string MusicAmbientStandardMysterious = "MUSIC_AMBIENT_STANDARD_MYSTERIOUS";
			public const string MusicAmbientStandardAlien = "MUSIC_AMBIENT_STANDARD_ALIEN";
			public const string DebriefGood = "DEBRIEF_GOOD";
			public const string DebriefEnd = "DEBRIEF_END";
			public const string DebriefNeutral = "DEBRIEF_NEUTRAL";
			public const string DebriefBad = "DEBRIEF_BAD";
			public const string MusicHyperjumpStandard = "MUSIC_HYPERJUMP_STANDARD";
			public const string MusicHyperjumpAction = "MUSIC_HYPERJUMP_ACTION";
			public const string MusicHyperjumpAlien = "MUSIC_HYPERJUMP_ALIEN";
			public const string MusicHyperjumpMysterious = "MUSIC_HYPERJUMP_MYSTERIOUS";
			public const string MusicHyperjumpHazardous = "MUSIC_HYPERJUMP_HAZARDOUS";
			public const string MusicHyperjumpGood = "MUSIC_HYPERJUMP_GOOD";
			public const string MusicHazardousEnvironment = "MUSIC_HAZARDOUS_ENVIRONMENT";
			public const string MesshallMusicStart = "MESSHALL_MUSIC_START";
			public const string MesshallMusicStop = "MESSHALL_MUSIC_STOP";
			public const string LoadingDrone = "LOADING_DRONE";
			public const string LoadingDroneStop = "LOADING_DRONE_STOP";
			public const string MainmenuMusicGood = "MAINMENU_MUSIC_GOOD";
			public const string MainmenuMusicBad = "MAINMENU_MUSIC_BAD";
			public const string MusicAmbientCrewLosses = "MUSIC_AMBIENT_CREW_LOSSES";
			public const string MusicAmbientGoingWell = "MUSIC_AMBIENT_GOING_WELL";
			public const string MusicTraining = "MUSIC_TRAINING";
			/// <summary>
			/// The numbered champion names carry a two-digit suffix. Number 8 is declared further
			/// down, but it follows the same "MUSIC_CHAMPION_0n" form.
			/// </summary>
			public const string MusicChampion01 = "MUSIC_CHAMPION_01";
			public const string MusicChampion02 = "MUSIC_CHAMPION_02";
			public const string MusicChampion03 = "MUSIC_CHAMPION_03";
			public const string MusicChampion04 = "MUSIC_CHAMPION_04";
			public const string MusicChampion05 = "MUSIC_CHAMPION_05";
			public const string MusicChampion06 = "MUSIC_CHAMPION_06";
			public const string MusicChampion07 = "MUSIC_CHAMPION_07";
			public const string MusicCredits01 = "MUSIC_CREDITS_01";
			public const string MusicCredits02 = "MUSIC_CREDITS_02";
			public const string MesshallMusicStartPositive = "MESSHALL_MUSIC_START_POSITIVE";
			public const string MesshallMusicSad = "MESSHALL_MUSIC_SAD";
			public const string MusicLandingNeutral = "MUSIC_LANDING_NEUTRAL";
			public const string MusicLandingBad = "MUSIC_LANDING_BAD";
			public const string MusicLandingGood = "MUSIC_LANDING_GOOD";
			public const string MusicChampion08 = "MUSIC_CHAMPION_08";
			public const string MusicMothership = "MUSIC_MOTHERSHIP";
			public const string StingMissionComplete = "STING_MISSION_COMPLETE";
			public const string StingMissionFailed = "STING_MISSION_FAILED";
			public const string MesshallMusicNeutral = "MESSHALL_MUSIC_NEUTRAL";
			public const string MusicMothership2 = "MUSIC_MOTHERSHIP2";
			public const string StingChampionDefeat = "STING_CHAMPION_DEFEAT";
			public const string StingMothershipDefeat = "STING_MOTHERSHIP_DEFEAT";
			public const string MusicWeirdfighters = "MUSIC_WEIRDFIGHTERS";
			public const string CutStingsShort = "CUT_STINGS_SHORT";
			public const string MusicFinalMission = "MUSIC_FINAL_MISSION";
			public const string PauseMenuTestMusic = "PAUSE_MENU_TEST_MUSIC";
			public const string PauseMenuTestMusicStop = "PAUSE_MENU_TEST_MUSIC_STOP";
			public const string MusicImminentDanger = "MUSIC_IMMINENT_DANGER";
			/// <summary>
			/// The numbered positive, neutral and sad names use a single digit with an underscore,
			/// as in "MUSIC_SAD_1", unlike the two-digit form used for champions. Their order here
			/// has no effect.
			/// </summary>
			public const string MusicPositive1 = "MUSIC_POSITIVE_1";
			public const string MusicPositive4 = "MUSIC_POSITIVE_4";
			public const string MusicPositive5 = "MUSIC_POSITIVE_5";
			public const string MusicNeutral1 = "MUSIC_NEUTRAL_1";
			public const string MusicNeutral2 = "MUSIC_NEUTRAL_2";
			public const string MusicNeutral3 = "MUSIC_NEUTRAL_3";
			public const string MusicNeutral4 = "MUSIC_NEUTRAL_4";
			public const string MusicSad1 = "MUSIC_SAD_1";
			public const string MusicSad2 = "MUSIC_SAD_2";
			public const string MusicSad3 = "MUSIC_SAD_3";
			public const string MusicSad4 = "MUSIC_SAD_4";
			public const string MusicPositive6 = "MUSIC_POSITIVE_6";
			public const string MusicPositive2 = "MUSIC_POSITIVE_2";
			public const string MusicPositive3 = "MUSIC_POSITIVE_3";
			public const string MusicPhasmidBoarders = "MUSIC_PHASMID_BOARDERS";
			public const string MusicPhasmidiaCutscene = "MUSIC_PHASMIDIA_CUTSCENE";
			public const string MusicPhasmidiaCutsceneQueen = "MUSIC_PHASMIDIA_CUTSCENE_QUEEN";
			public const string MusicHazardousEnvironmentAlien = "MUSIC_HAZARDOUS_ENVIRONMENT_ALIEN";
			public const string MusicHazardousEnvironmentMysterious = "MUSIC_HAZARDOUS_ENVIRONMENT_MYSTERIOUS";
			/// <summary>
			/// A separate key from "LOADING_DRONE_STOP". Both stop names exist side by side, and
			/// callers choose which one to send.
			/// </summary>
			public const string LoadingDroneStopSlow = "LOADING_DRONE_STOP_SLOW";
		}
	}
}
