/*
 * Maps readable C# names to the string keys of sound-effect events and parameters in the
 * WingroveAudio system, and caches the parameter objects fetched from it. Event names are plain
 * constants that callers pass on themselves. Each parameter pairs a constant with a static field
 * and an accessor; the accessor asks WingroveRoot.Instance for the object on first use and keeps
 * it. Global and voice parameters follow the same pattern but use different lookup methods and
 * result types. The caches are static, so every caller in the process shares one object per
 * parameter once it has been found.
 */
namespace AudioNames {
	/// <summary>
	/// Holds no state of its own: each nested class is a separate namespace of names, and only the
	/// two parameter classes hold cached objects.
	/// </summary>
	public static class GameSFXAudioEvents {
		/// <summary>
		/// Every parameter here is a triple of constant name, cache field and accessor. A new one
		/// needs all three, and its accessor must read and write its own field and pass its own
		/// constant, or it returns another parameter's object.
		/// </summary>
		public static class GlobalParameters {
			/// <summary>
			/// A const string is copied into each place that uses it when that code is compiled.
			/// The string value, not the C# identifier, is the key handed to GetGlobalParameter.
			/// </summary>
			public const string CameraSpeed = "CAMERA_SPEED";
			/// <summary>
			/// Null means the object has not been fetched yet, or the last lookup returned null. It
			/// has no access modifier, so it is private, and only the accessor for the same name
			/// writes it.
			/// </summary>
			static WingroveAudio.GlobalParameter CacheVal_CameraSpeed_Internal = null;
			public const string FireAmount = "FIRE_AMOUNT";
			static WingroveAudio.GlobalParameter CacheVal_FireAmount_Internal = null;
			public const string HyperjumpProgress = "HYPERJUMP_PROGRESS";
			static WingroveAudio.GlobalParameter CacheVal_HyperjumpProgress_Internal = null;
			public const string TimeScale = "TIME_SCALE";
			static WingroveAudio.GlobalParameter CacheVal_TimeScale_Internal = null;
		#pragma warning disable 109

			/// <summary>
			/// Gets its result in two ways. On the first call the field is null, so it fetches the
			/// parameter for "CAMERA_SPEED" from WingroveRoot.Instance and stores it. On every
			/// later call it returns the stored reference without touching WingroveRoot.Instance.
			/// </summary>
			public static WingroveAudio.GlobalParameter CacheVal_CameraSpeed () {
				// The test is on null alone. If the lookup itself yields null, nothing is cached,
				// and the next call repeats the lookup.
				if (CacheVal_CameraSpeed_Internal == null) {
					// WingroveRoot.Instance must already be available the first time this runs.
					// Once a result is stored, later changes to WingroveRoot.Instance are not seen
					// here, because the field is never cleared.
					CacheVal_CameraSpeed_Internal = WingroveAudio.WingroveRoot.Instance.GetGlobalParameter (GameSFXAudioEvents.GlobalParameters.CameraSpeed);
				}
				// Every caller after the first fetch gets this same reference, so any state held
				// by the object is shared among them.
				return CacheVal_CameraSpeed_Internal;
			}
			/// <summary>
			/// Same lazy pattern, keyed by "FIRE_AMOUNT" and backed by its own cache field.
			/// </summary>
			public static WingroveAudio.GlobalParameter CacheVal_FireAmount () {
				if (CacheVal_FireAmount_Internal == null) {
					CacheVal_FireAmount_Internal = WingroveAudio.WingroveRoot.Instance.GetGlobalParameter (GameSFXAudioEvents.GlobalParameters.FireAmount);
				}
				return CacheVal_FireAmount_Internal;
			}
			/// <summary>
			/// Same lazy pattern for "HYPERJUMP_PROGRESS". A first call made before
			/// WingroveRoot.Instance exists fails in the lookup rather than returning a cached
			/// value.
			/// </summary>
			public static WingroveAudio.GlobalParameter CacheVal_HyperjumpProgress () {
				if (CacheVal_HyperjumpProgress_Internal == null) {
					CacheVal_HyperjumpProgress_Internal = WingroveAudio.WingroveRoot.Instance.GetGlobalParameter (GameSFXAudioEvents.GlobalParameters.HyperjumpProgress);
				}
				return CacheVal_HyperjumpProgress_Internal;
			}
			/// <summary>
			/// Same lazy pattern for "TIME_SCALE"; the first successful call fixes the object that
			/// all later calls return.
			/// </summary>
			public static WingroveAudio.GlobalParameter CacheVal_TimeScale () {
				if (CacheVal_TimeScale_Internal == null) {
					CacheVal_TimeScale_Internal = WingroveAudio.WingroveRoot.Instance.GetGlobalParameter (GameSFXAudioEvents.GlobalParameters.TimeScale);
				}
				return CacheVal_TimeScale_Internal;
			}
		#pragma warning restore 109
		}
		/// <summary>
		/// Mirrors GlobalParameters but calls GetVoiceParameter and holds
		/// WingroveAudio.VoiceParameter objects. Fields and accessors of the two classes are not
		/// interchangeable: a voice key passed to GetGlobalParameter is a different lookup.
		/// </summary>
		public static class VoiceParameters {
			public const string EngineSpeed = "ENGINE_SPEED";
			/// <summary>
			/// Stays null until its accessor runs and the lookup returns a non-null VoiceParameter.
			/// </summary>
			static WingroveAudio.VoiceParameter CacheVal_EngineSpeed_Internal = null;
			public const string BeamProgress = "BEAM_PROGRESS";
			static WingroveAudio.VoiceParameter CacheVal_BeamProgress_Internal = null;
			public const string AudioDecay = "AUDIO_DECAY";
			static WingroveAudio.VoiceParameter CacheVal_AudioDecay_Internal = null;
		#pragma warning disable 109

			/// <summary>
			/// On first use, looks up "ENGINE_SPEED" through GetVoiceParameter and keeps the
			/// result. Later calls return that same object.
			/// </summary>
			public static WingroveAudio.VoiceParameter CacheVal_EngineSpeed () {
				if (CacheVal_EngineSpeed_Internal == null) {
					// The constant is named through its full path. The result is the same as using
					// the bare name, but the key is explicit.
					CacheVal_EngineSpeed_Internal = WingroveAudio.WingroveRoot.Instance.GetVoiceParameter (GameSFXAudioEvents.VoiceParameters.EngineSpeed);
				}
				return CacheVal_EngineSpeed_Internal;
			}
			/// <summary>
			/// Same lazy pattern for "BEAM_PROGRESS": one lookup, then the cached reference.
			/// </summary>
			public static WingroveAudio.VoiceParameter CacheVal_BeamProgress () {
				if (CacheVal_BeamProgress_Internal == null) {
					CacheVal_BeamProgress_Internal = WingroveAudio.WingroveRoot.Instance.GetVoiceParameter (GameSFXAudioEvents.VoiceParameters.BeamProgress);
				}
				return CacheVal_BeamProgress_Internal;
			}
			/// <summary>
			/// Same lazy pattern for "AUDIO_DECAY". As with the others, a null lookup result is not
			/// cached and is retried on the next call.
			/// </summary>
			public static WingroveAudio.VoiceParameter CacheVal_AudioDecay () {
				if (CacheVal_AudioDecay_Internal == null) {
					CacheVal_AudioDecay_Internal = WingroveAudio.WingroveRoot.Instance.GetVoiceParameter (GameSFXAudioEvents.VoiceParameters.AudioDecay);
				}
				return CacheVal_AudioDecay_Internal;
			}
		#pragma warning restore 109
		}
		/// <summary>
		/// Holds names only, with no cache fields or accessors, so nothing here touches
		/// WingroveRoot. Callers pass these strings to the audio system themselves.
		/// </summary>
		public static class Events {
			public const string ActivateEmp = "ACTIVATE_EMP";
			/// <summary>
			/// Start and Stop names are independent constants. Nothing in this class ties a Start
			/// to its Stop or checks that both are sent.
			/// </summary>
			public const string AirReleaseStart = "AIR_RELEASE_START";
			public const string AirReleaseStop = "AIR_RELEASE_STOP";
			public const string AirlockAlarmStart = "AIRLOCK_ALARM_START";
			public const string AirlockAlarmStop = "AIRLOCK_ALARM_STOP";
			public const string AirlockDoorClose = "AIRLOCK_DOOR_CLOSE";
			public const string AirlockDoorOpen = "AIRLOCK_DOOR_OPEN";
			public const string AmbientBattlestationEnd = "AMBIENT_BATTLESTATION_END";
			public const string AmbientBattlestationStart = "AMBIENT_BATTLESTATION_START";
			public const string AmbientFire = "AMBIENT_FIRE";
			public const string AmbientFireStop = "AMBIENT_FIRE_STOP";
			public const string AmbientHangarEnd = "AMBIENT_HANGAR_END";
			public const string AmbientHangarStart = "AMBIENT_HANGAR_START";
			public const string AmbientMesshallEnd = "AMBIENT_MESSHALL_END";
			public const string AmbientMesshallStart = "AMBIENT_MESSHALL_START";
			public const string BattlestationCameraStart = "BATTLESTATION_CAMERA_START";
			public const string BattlestationCameraStop = "BATTLESTATION_CAMERA_STOP";
			public const string BattlestationCameraSwoosh = "BATTLESTATION_CAMERA_SWOOSH";
			public const string CargoPodOpen = "CARGO_POD_OPEN";
			public const string CargoPodWarning = "CARGO_POD_WARNING";
			public const string CargoPodWarningEnd = "CARGO_POD_WARNING_END";
			public const string CrewRepairCrank = "CREW_REPAIR_CRANK";
			public const string CutsceneAudioDuck = "CUTSCENE_AUDIO_DUCK";
			public const string CutsceneAudioDuckEnd = "CUTSCENE_AUDIO_DUCK_END";
			public const string CutsceneWormholeEndIn = "CUTSCENE_WORMHOLE_END_IN";
			public const string CutsceneWormholeEndOut = "CUTSCENE_WORMHOLE_END_OUT";
			public const string CutsceneWormholeStart = "CUTSCENE_WORMHOLE_START";
			public const string DockerClampEnd = "DOCKER_CLAMP_END";
			public const string DockerClampPre = "DOCKER_CLAMP_PRE";
			public const string DockerClampStart = "DOCKER_CLAMP_START";
			/// <summary>
			/// The stopping name for this sound is the base name plus "_STOP", with no matching
			/// "_START" name. Callers pair them by convention only.
			/// </summary>
			public const string DockerEngine01 = "DOCKER_ENGINE01";
			public const string DockerEngine01Stop = "DOCKER_ENGINE01_STOP";
			public const string DockerOpenStart = "DOCKER_OPEN_START";
			public const string DockerOpenStop = "DOCKER_OPEN_STOP";
			public const string ElectricalSpark = "ELECTRICAL_SPARK";
			public const string EscapepodChargeStart = "ESCAPEPOD_CHARGE_START";
			public const string EscapepodChargeStop = "ESCAPEPOD_CHARGE_STOP";
			public const string EscapepodClick = "ESCAPEPOD_CLICK";
			public const string EscapepodClose = "ESCAPEPOD_CLOSE";
			public const string EscapepodLaunch = "ESCAPEPOD_LAUNCH";
			public const string EscapepodOpen = "ESCAPEPOD_OPEN";
			public const string EscapepodhatchClick = "ESCAPEPODHATCH_CLICK";
			public const string EscapepodhatchMove = "ESCAPEPODHATCH_MOVE";
			public const string ExternalDoorClose = "EXTERNAL_DOOR_CLOSE";
			public const string ExternalDoorOpen = "EXTERNAL_DOOR_OPEN";
			public const string FighterExplosion = "FIGHTER_EXPLOSION";
			public const string FighterExplosionLarge = "FIGHTER_EXPLOSION_LARGE";
			public const string FireExtinguisherStart = "FIRE_EXTINGUISHER_START";
			public const string FireExtinguisherStop = "FIRE_EXTINGUISHER_STOP";
			public const string FireStart = "FIRE_START";
			public const string FireloopStart = "FIRELOOP_START";
			public const string FireloopStop = "FIRELOOP_STOP";
			public const string GamePause = "GAME_PAUSE";
			public const string GameSlowdown = "GAME_SLOWDOWN";
			/// <summary>
			/// "GAME_SLOWDOWN" and "GAME_SLOWDOWN_ANY" are distinct keys. They are not a prefix
			/// match: sending one does not send the other.
			/// </summary>
			public const string GameSlowdownAny = "GAME_SLOWDOWN_ANY";
			public const string GameSlowdownAnyEnd = "GAME_SLOWDOWN_ANY_END";
			public const string GameSlowdownEnd = "GAME_SLOWDOWN_END";
			public const string GameSpeedup = "GAME_SPEEDUP";
			public const string GameSpeedupEnd = "GAME_SPEEDUP_END";
			public const string GameUnpause = "GAME_UNPAUSE";
			public const string HullArmourDestroyEnemy = "HULL_ARMOUR_DESTROY_ENEMY";
			public const string HullImpact = "HULL_IMPACT";
			public const string HullSectionDestroy = "HULL_SECTION_DESTROY";
			public const string HyperjumpChargeComplete = "HYPERJUMP_CHARGE_COMPLETE";
			public const string HyperjumpChargeStart = "HYPERJUMP_CHARGE_START";
			public const string HyperjumpChargeStop = "HYPERJUMP_CHARGE_STOP";
			public const string HyperspaceArrive = "HYPERSPACE_ARRIVE";
			public const string HyperspaceStart = "HYPERSPACE_START";
			public const string InternalDoorClose = "INTERNAL_DOOR_CLOSE";
			public const string InternalDoorOpen = "INTERNAL_DOOR_OPEN";
			public const string LandingFinalStep = "LANDING_FINAL_STEP";
			public const string LandingGearExtendFinish = "LANDING_GEAR_EXTEND_FINISH";
			public const string LandingGearExtendStart = "LANDING_GEAR_EXTEND_START";
			/// <summary>
			/// The "01" suffix is part of the key string, so "LANDING_GEAR_FOOT_CLUNK01" must be
			/// sent exactly as written, with no separator before the digits.
			/// </summary>
			public const string LandingGearFootClunk01 = "LANDING_GEAR_FOOT_CLUNK01";
			public const string LandingGearFootResume = "LANDING_GEAR_FOOT_RESUME";
			public const string LandingGearHatchClose = "LANDING_GEAR_HATCH_CLOSE";
			public const string LandingGearHatchCloseFinish = "LANDING_GEAR_HATCH_CLOSE_FINISH";
			public const string LandingGearHatchOpen = "LANDING_GEAR_HATCH_OPEN";
			public const string LandingGearHatchOpenStop = "LANDING_GEAR_HATCH_OPEN_STOP";
			public const string LandingGearRetractFootStart = "LANDING_GEAR_RETRACT_FOOT_START";
			public const string LandingGearRetractStart = "LANDING_GEAR_RETRACT_START";
			public const string LightfighterEngine01 = "LIGHTFIGHTER_ENGINE01";
			public const string LightfighterEngine01Stop = "LIGHTFIGHTER_ENGINE01_STOP";
			public const string MainmenuAmbientStart = "MAINMENU_AMBIENT_START";
			public const string MainmenuAmbientStop = "MAINMENU_AMBIENT_STOP";
			public const string MedbayClick = "MEDBAY_CLICK";
			public const string MedbayClose = "MEDBAY_CLOSE";
			public const string MedbayOpen = "MEDBAY_OPEN";
			public const string MedbayStart = "MEDBAY_START";
			public const string MedbayStop = "MEDBAY_STOP";
			public const string MediumfighterEngine01 = "MEDIUMFIGHTER_ENGINE01";
			public const string MediumfighterEngine01Stop = "MEDIUMFIGHTER_ENGINE01_STOP";
			public const string MothershipEngine01Start = "MOTHERSHIP_ENGINE01_START";
			public const string MothershipEngine01Stop = "MOTHERSHIP_ENGINE01_STOP";
			public const string MothershipExplodeMain = "MOTHERSHIP_EXPLODE_MAIN";
			public const string MothershipExplodePre = "MOTHERSHIP_EXPLODE_PRE";
			public const string MothershipExplodeSecondary = "MOTHERSHIP_EXPLODE_SECONDARY";
			public const string MothershipMegaChargeEnd = "MOTHERSHIP_MEGA_CHARGE_END";
			public const string MothershipMegaChargeStart = "MOTHERSHIP_MEGA_CHARGE_START";
			public const string MothershipMegaFire = "MOTHERSHIP_MEGA_FIRE";
			public const string MothershipMegaFireEnd = "MOTHERSHIP_MEGA_FIRE_END";
			public const string OnboardPhasepistolSmall01 = "ONBOARD_PHASEPISTOL_SMALL01";
			public const string OnboardPhaserifleSmall01 = "ONBOARD_PHASERIFLE_SMALL01";
			public const string OutpostMidPlatform = "OUTPOST_MID_PLATFORM";
			public const string OutpostStartPlatform = "OUTPOST_START_PLATFORM";
			public const string OutpostStopPlatform = "OUTPOST_STOP_PLATFORM";
			public const string PauseEnd = "PAUSE_END";
			public const string PauseStart = "PAUSE_START";
			public const string PausemenuTestSfx = "PAUSEMENU_TEST_SFX";
			public const string PausemenuTestSfxStop = "PAUSEMENU_TEST_SFX_STOP";
			public const string PhasmidDeathAudio = "PHASMID_DEATH_AUDIO";
			public const string PhasmidIdleAudio = "PHASMID_IDLE_AUDIO";
			public const string PhasmidPop = "PHASMID_POP";
			public const string PhasmidPopPre = "PHASMID_POP_PRE";
			public const string PhasmidQueenExplodeEnd = "PHASMID_QUEEN_EXPLODE_END";
			public const string PhasmidQueenExplodeStart = "PHASMID_QUEEN_EXPLODE_START";
			public const string PhasmidQueenHiss = "PHASMID_QUEEN_HISS";
			public const string PhasmidQueenHissAgony = "PHASMID_QUEEN_HISS_AGONY";
			public const string PhasmidQueenHissSmall = "PHASMID_QUEEN_HISS_SMALL";
			public const string PhasmidQueenOpen = "PHASMID_QUEEN_OPEN";
			public const string PhasmidQueenRotate = "PHASMID_QUEEN_ROTATE";
			public const string PhasmidSurpriseSmoke = "PHASMID_SURPRISE_SMOKE";
			public const string PhasmidSurpriseSmokeNopod = "PHASMID_SURPRISE_SMOKE_NOPOD";
			public const string PhasmidiaExplode = "PHASMIDIA_EXPLODE";
			public const string PhasmidiaFireball = "PHASMIDIA_FIREBALL";
			public const string PhasmidiaFireballStop = "PHASMIDIA_FIREBALL_STOP";
			public const string PhasmidiaShockwave = "PHASMIDIA_SHOCKWAVE";
			public const string PlasmalanceCharge = "PLASMALANCE_CHARGE";
			public const string PlasmalanceChargeStop = "PLASMALANCE_CHARGE_STOP";
			public const string PlasmalanceFire = "PLASMALANCE_FIRE";
			public const string PlayershipAlarmPurgeAtmosphereStart = "PLAYERSHIP_ALARM_PURGE_ATMOSPHERE_START";
			public const string PlayershipAlarmPurgeAtmosphereStop = "PLAYERSHIP_ALARM_PURGE_ATMOSPHERE_STOP";
			public const string PlayershipEngineStart = "PLAYERSHIP_ENGINE_START";
			public const string PlayershipEngineStop = "PLAYERSHIP_ENGINE_STOP";
			public const string PlayershipPreExplode = "PLAYERSHIP_PRE_EXPLODE";
			public const string PunchAttempt = "PUNCH_ATTEMPT";
			public const string PunchImpact = "PUNCH_IMPACT";
			public const string RadiationDown = "RADIATION_DOWN";
			public const string RadiationHigh = "RADIATION_HIGH";
			public const string RadiationLow = "RADIATION_LOW";
			public const string RadiationUp = "RADIATION_UP";
			/// <summary>
			/// The identifier and its value are spelled alike, letter for letter. Renaming one
			/// without the other changes the string that callers send.
			/// </summary>
			public const string RadiatiuonUpHigh = "RADIATIUON_UP_HIGH";
			public const string ReactorPowerdown = "REACTOR_POWERDOWN";
			public const string ReactorPowerup = "REACTOR_POWERUP";
			public const string ReactorSubcritical = "REACTOR_SUBCRITICAL";
			public const string ResearchStationExplode = "RESEARCH_STATION_EXPLODE";
			public const string ResearchStationPreexplode = "RESEARCH_STATION_PREEXPLODE";
			public const string ScannerStart = "SCANNER_START";
			public const string ScannerStop = "SCANNER_STOP";
			public const string SceneExit = "SCENE_EXIT";
			public const string ShieldImpact = "SHIELD_IMPACT";
			public const string ShieldRecharge = "SHIELD_RECHARGE";
			public const string ShieldSmash = "SHIELD_SMASH";
			public const string ShipRcsStart = "SHIP_RCS_START";
			public const string ShipRcsStop = "SHIP_RCS_STOP";
			public const string ShipStrain = "SHIP_STRAIN";
			/// <summary>
			/// The numbered suffixes are literal text with a leading zero, such as "_01". To choose
			/// one by index, a caller must build or map the string, e.g. index 3 gives
			/// "SHIPTOSHIP_WEAPON_FIRE_03".
			/// </summary>
			public const string ShiptoshipWeaponFire01 = "SHIPTOSHIP_WEAPON_FIRE_01";
			public const string ShiptoshipWeaponFire02 = "SHIPTOSHIP_WEAPON_FIRE_02";
			public const string ShiptoshipWeaponFire03 = "SHIPTOSHIP_WEAPON_FIRE_03";
			public const string ShiptoshipWeaponFire04 = "SHIPTOSHIP_WEAPON_FIRE_04";
			public const string ShiptoshipWeaponFire05 = "SHIPTOSHIP_WEAPON_FIRE_05";
			public const string ShiptoshipWeaponFire06 = "SHIPTOSHIP_WEAPON_FIRE_06";
			public const string ShiptoshipWeaponMine = "SHIPTOSHIP_WEAPON_MINE";
			public const string ShiptoshipWeaponMineHit = "SHIPTOSHIP_WEAPON_MINE_HIT";
			public const string ShiptoshipWeaponMissileLaunch = "SHIPTOSHIP_WEAPON_MISSILE_LAUNCH";
			public const string SystemDestroy = "SYSTEM_DESTROY";
			public const string SystemDestroySmoke = "SYSTEM_DESTROY_SMOKE";
			public const string SystemDestroySparks = "SYSTEM_DESTROY_SPARKS";
			public const string SystemDestroySteamEnd = "SYSTEM_DESTROY_STEAM_END";
			public const string SystemDestroySteamStart = "SYSTEM_DESTROY_STEAM_START";
			public const string TractorbeamEnd = "TRACTORBEAM_END";
			public const string TractorbeamStart = "TRACTORBEAM_START";
			public const string UnreliableSystemClunk = "UNRELIABLE_SYSTEM_CLUNK";
			public const string WeaponAutocannonActive = "WEAPON_AUTOCANNON_ACTIVE";
			public const string WeaponAutocannonActiveStop = "WEAPON_AUTOCANNON_ACTIVE_STOP";
			public const string WeaponAutocannonLarge = "WEAPON_AUTOCANNON_LARGE";
			public const string WeaponAutocannonMedium = "WEAPON_AUTOCANNON_MEDIUM";
			public const string WeaponBeamStart = "WEAPON_BEAM_START";
			public const string WeaponBeamStop = "WEAPON_BEAM_STOP";
			public const string WeaponBeamspinActive = "WEAPON_BEAMSPIN_ACTIVE";
			public const string WeaponBeamspinActiveStop = "WEAPON_BEAMSPIN_ACTIVE_STOP";
			public const string WeaponDisableBeamStart = "WEAPON_DISABLE_BEAM_START";
			public const string WeaponDisableBeamStop = "WEAPON_DISABLE_BEAM_STOP";
			public const string WeaponPodClose = "WEAPON_POD_CLOSE";
			public const string WeaponPodOpen = "WEAPON_POD_OPEN";
			public const string WeaponPodRotate = "WEAPON_POD_ROTATE";
			public const string WeaponRailgun = "WEAPON_RAILGUN";
			/// <summary>
			/// Entries from here on break the alphabetical order above. Order does not matter,
			/// because each constant stands alone.
			/// </summary>
			public const string AmbientBriefingStart = "AMBIENT_BRIEFING_START";
			public const string AmbientBriefingEnd = "AMBIENT_BRIEFING_END";
			public const string AmbientParkStart = "AMBIENT_PARK_START";
			public const string AmbientParkStop = "AMBIENT_PARK_STOP";
			public const string PigeonCoo = "PIGEON_COO";
			public const string DogSniff = "DOG_SNIFF";
			public const string CreditsDuckStart = "CREDITS_DUCK_START";
			public const string CreditsDuckStop = "CREDITS_DUCK_STOP";
		}
	}
}
