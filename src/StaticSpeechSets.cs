/*
 * Builds one SpeechPrioritiser.SpeechRequestTemplate per spoken event, each from an array of audio
 * keys, an integer and a float. The static initializer creates every field once, in declaration
 * order, the first time the class is touched. After that, all callers share the same template and
 * key array instances. Most entries use integer 1 and float 5, and the entries that differ are
 * noted where they appear. The fields are neither readonly nor const, so any code can replace a
 * template for every later caller.
 */
using Rewired;
using WingroveAudio;

public static class StaticSpeechSets
{
	// AI
	public static SpeechPrioritiser.SpeechRequestTemplate FighterDestroyed = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_fighter_destroyed_1", "speech_fighter_destroyed_2", "speech_fighter_destroyed_3" },1, 5f);
	/// <summary>
	/// FighterSpotted pairs integer 1 with float 10, while FighterDestroyed above uses float 5;
	/// both hold three keys, stored in order in their arrays.
	/// </summary>
	public static SpeechPrioritiser.SpeechRequestTemplate FighterSpotted = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_fighter_spotted_1", "speech_fighter_spotted_2", "speech_fighter_spotted_3" },1, 10f);

	// Report
	public static SpeechPrioritiser.SpeechRequestTemplate OnReactorTakeDamage = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_reactor_damage" },2500, 5f);

	/// <summary>
	/// The reactor state entries return to integer 1, against the 2500 used by OnReactorTakeDamage
	/// above, which is the largest integer in the class.
	/// </summary>
	public static SpeechPrioritiser.SpeechRequestTemplate ReactorSubcritical = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_reactor_subcritical_1" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate ReactorVerySubcritical = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_reactor_very_subcritical_1" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate ReactorCritical = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_reactor_critical_1"},1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate EnginesDamaged = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_engines_damaged" },1, 5f);
	/// <summary>
	/// AsteroidWarning is the only entry with two keys; every other multi-key entry has three.
	/// </summary>
	public static SpeechPrioritiser.SpeechRequestTemplate AsteroidWarning = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_asteroid_warning_1", "speech_asteroid_warning_2" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate TractorBeamAligned = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_tractor_beam_aligned" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate HyperspaceAligned = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_hyperspace_aligned" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate HyperspaceAlignedStrapIn = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_hyperspace_aligned_strap_in" },1, 5f);
	/// <summary>
	/// AbandonShip, CancelAbandonShip and the two medbay entries are the only ones using integer
	/// 1000, and all four pair it with float 10.
	/// </summary>
	public static SpeechPrioritiser.SpeechRequestTemplate AbandonShip = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_abandon_ship" },1000, 10f);
	public static SpeechPrioritiser.SpeechRequestTemplate CancelAbandonShip= new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_cancel_abandon_ship" },1000, 10f);
	public static SpeechPrioritiser.SpeechRequestTemplate FinishedInMedbay = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_medbay_complete" },1000, 10f);
	public static SpeechPrioritiser.SpeechRequestTemplate FinishedInMedbayWillReturn = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_medbay_complete_return" },1000, 10f);
	public static SpeechPrioritiser.SpeechRequestTemplate FireSpotted = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_crewman_fire_spotted" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate CrewmanIncapacitatedSelf = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_crewman_incapacitated_self" },1, 5f);
	/// <summary>
	/// CrewmanPain is an array of four single-key templates, each with integer 1 and float 2, the
	/// smallest float in the class, so any index into it must be 0 to 3. Its last entry uses the
	/// same key as CrewJettisonedNoSuit below but with float 2 instead of 5, and the two are
	/// separate template objects.
	/// </summary>
	public static SpeechPrioritiser.SpeechRequestTemplate[] CrewmanPain = new SpeechPrioritiser.SpeechRequestTemplate[]{
		new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_crew_yelp_01" },1, 2f),
		new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_crew_yelp_02" },1, 2f),
		new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_crew_yelp_03" },1, 2f),
		new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_crew_jettisoned_no_suit" },1, 2f)
	};

	/// <summary>
	/// Among the boarding entries, EnemyBoarding and KilledBoarder hold three keys each and the
	/// other two hold one key each.
	/// </summary>
	public static SpeechPrioritiser.SpeechRequestTemplate EnemyBoarding = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_boarders_boarding_1", "speech_boarders_boarding_2", "speech_boarders_boarding_3" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate BoarderAttackingSystem = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_boarders_attacking_system" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate EngagingBoarder= new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_boarders_engaging" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate KilledBoarder= new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_boarders_killed_1", "speech_boarders_killed_2", "speech_boarders_killed_3" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate TractorBeamStart = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_tractor_beam_start" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate TractorBeamComplete = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_tractor_beam_complete" },1, 5f);
	/// <summary>
	/// NavigationBeaconTagged holds three keys, while NavigationBeaconCleared holds one.
	/// </summary>
	public static SpeechPrioritiser.SpeechRequestTemplate NavigationBeaconTagged= new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_navigation_tagged_1", "speech_navigation_tagged_2", "speech_navigation_tagged_3" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate NavigationBeaconCleared= new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_navigation_cleared"},1, 5f);

	/// <summary>
	/// The upper, lower, forward and rear shield groups each follow one pattern of down, recharged
	/// and low entries with identical arguments, so adding a direction means three fields of the
	/// same shape.
	/// </summary>
	public static SpeechPrioritiser.SpeechRequestTemplate UpperShieldsDown = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_upper_shields_down" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate UpperShieldsRecharged = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_upper_shields_recharged" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate UpperShieldHealthLow= new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_upper_shields_low" },1, 5f);

	public static SpeechPrioritiser.SpeechRequestTemplate LowerShieldsDown = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_lower_shields_down" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate LowerShieldsRecharged = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_lower_shields_recharged" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate LowerShieldHealthLow= new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_lower_shields_low" },1, 5f);

	public static SpeechPrioritiser.SpeechRequestTemplate ForwardShieldsDown = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_forward_shields_down" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate ForwardShieldsRecharged = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_forward_shields_recharged" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate ForwardShieldHealthLow= new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_forward_shields_low" },1,5f);

	public static SpeechPrioritiser.SpeechRequestTemplate RearShieldsDown = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_rear_shields_down" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate RearShieldsRecharged = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_rear_shields_recharged" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate RearShieldHealthLow= new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_rear_shields_low" },1, 5f);

	/// <summary>
	/// Whole-ship shield variants, covering all shields and multiple shields, each with integer 1
	/// and float 5 like the directional groups.
	/// </summary>
	public static SpeechPrioritiser.SpeechRequestTemplate ShieldAllDown = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_all_shields_down" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate ShieldAllRecharged = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_all_shields_recharged" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate ShieldMultipleRecharged = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_multiple_shields_recharged" },1,5f);
	public static SpeechPrioritiser.SpeechRequestTemplate ShieldMultipleDown = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_multiple_shields_down" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate ShieldMultipleLow = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_multiple_shields_low" },1, 5f);
	
	/// <summary>
	/// Power shortage entries for weapons and shields, each with a single key.
	/// </summary>
	public static SpeechPrioritiser.SpeechRequestTemplate WeaponsNoPower = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_low_power_weapons" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate ShieldsNoPower = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_low_power_shields" },1, 5f);
	
	/// <summary>
	/// Stealth, atmosphere purge, system, skill, power and escape pod entries, all single-key with
	/// the common integer 1 and float 5.
	/// </summary>
	public static SpeechPrioritiser.SpeechRequestTemplate StealthModeStart = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_stealth_mode_engaged" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate StealthModeAlmostOver = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_stealth_mode_almost_over" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate PurgeAtmosphereCrewInArea = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_atmospheric_purge_crew_in_area" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate PurgeAtmosphere = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_atmospheric_purge" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate SystemUnreliable = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_unreliable_system" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate SkillReady = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_skill_recharged" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate AllocatePower = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_divert_power" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate EscapePodStart = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_escape_pod_start" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate EscapePodCancel = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_escape_pod_cancel" },1, 5f);
	
	/// <summary>
	/// The armour entries cover the same four directions as the shield groups: forward, upper,
	/// lower and rear.
	/// </summary>
	public static SpeechPrioritiser.SpeechRequestTemplate ArmourDestroyedForward = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_armour_destroyed_forward" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate ArmourDestroyedUpper = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_armour_destroyed_upper" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate ArmourDestroyedLower = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_armour_destroyed_lower" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate ArmourDestroyedRear = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_armour_destroyed_rear" },1, 5f);
	/// <summary>
	/// CrewJettisonedNoSuit shares its key string with the last CrewmanPain entry, so changing the
	/// key in one place leaves the other unchanged.
	/// </summary>
	public static SpeechPrioritiser.SpeechRequestTemplate CrewJettisonedNoSuit = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_crew_jettisoned_no_suit" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate CrewJettisonedWithSuit = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_crew_jettisoned_with_suit" },1, 5f);

	public static SpeechPrioritiser.SpeechRequestTemplate AbilityFighterSupport = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_ability_fighter_support" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate AbilityCruiserSupport = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_ability_cruiser_support" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate FireAllExtinguished = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_fire_all_extinguished" },1, 5f);
	/// <summary>
	/// InspirationalSpeech is the only multi-key entry in this later block, with three keys.
	/// </summary>
	public static SpeechPrioritiser.SpeechRequestTemplate InspirationalSpeech = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_inspirational_1" , "speech_inspirational_2", "speech_inspirational_3"},1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate FastestRoute = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_fastest_route" },1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate SafestRoute = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_safest_route" }, 1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate OnlyRoute = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_only_route" }, 1, 5f);
	public static SpeechPrioritiser.SpeechRequestTemplate ReachedDestination = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_at_destination" }, 1, 5f);
	/// <summary>
	/// The power entries come in pairs: Single and Double priority, Balanced with a gravity
	/// variant, and NoneOnSystem with a gravity variant, each with one key.
	/// </summary>
	public static SpeechPrioritiser.SpeechRequestTemplate PowerPrioritySingle = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_prioritise_system" }, 1, 5f);
    public static SpeechPrioritiser.SpeechRequestTemplate PowerPriorityDouble = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_prioritise_systems" }, 1, 5f);
    public static SpeechPrioritiser.SpeechRequestTemplate PowerBalanced = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_balanced_power" }, 1, 5f);
    public static SpeechPrioritiser.SpeechRequestTemplate PowerBalancedNoGravity = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_balanced_power_gravity" }, 1, 5f);
    public static SpeechPrioritiser.SpeechRequestTemplate PowerNoneOnSystem = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_divert_all_from_system" }, 1, 5f);
    public static SpeechPrioritiser.SpeechRequestTemplate PowerNoneOnSystemGravity = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_divert_all_from_system_gravity" }, 1, 5f);
    /// <summary>
    /// SelfDestructInitiated is the last field, so the static initializer builds it last.
    /// </summary>
    public static SpeechPrioritiser.SpeechRequestTemplate SelfDestructInitiated = new SpeechPrioritiser.SpeechRequestTemplate(new string[] { "speech_ability_self_destruct_initiated" }, 1, 5f);
}
