/*
 * Drives a station panel that shows route guidance from the current area to the objective's target
 * area, plus the state of the scan ability. SetUpInternal binds the five recharge buttons to their
 * skills and to the station's timers, then fills both displays once. Refresh picks one of three
 * layouts: an at-destination message, one combined route when the fastest and safest route queries
 * return the same area, or separate fastest and safest entries, each with its own hazard line.
 * Update rebuilds the route display only when the current or target area differs from the pair
 * cached by the last Refresh, while scan state is re-evaluated every frame.
 */
using UnityEngine;

public class CommsStationPanel : StationPanel {
	[SerializeField]
	private LockableSkillRechargeButton m_autoTagButton;
	[SerializeField]
	private LockableSkillRechargeButton m_callInFightersButton;
	[SerializeField]
	private LockableSkillRechargeButton m_callInCruiserButton;
	[SerializeField]
	private LockableSkillRechargeButton m_perfomanceAnalyseButton;
	[SerializeField]
	private LockableSkillRechargeButton m_scanButton;

	/// <summary>
	/// Each skill is paired with the button of the same name in SetUpInternal, and the button shows
	/// the recharge of the matching station timer.
	/// </summary>
	[SerializeField]
	private CrewSkillAbilityBool m_autoTagSkill;
	
	[SerializeField]
	private CrewSkillAbilityBool m_callInFightersSkill;
	
	[SerializeField]
	private CrewSkillAbilityBool m_callInCruiserSkill;

	[SerializeField]
	private CrewSkillAbilityBool m_performanceAnalyseSkill;

	[SerializeField]
	private CrewSkillAbilityBool m_scanSkill;
	
	

    // Safest Route Display
    [SerializeField]
    private TextSetter m_safestRouteSectorName;
    [SerializeField]
    private TextSetter m_safestRouteText;
    [SerializeField]
    private SetActiveWrapper m_safestRoute;

    // Fastest Route Display
    [SerializeField]
    private TextSetter m_fastestRouteSectorName;
    [SerializeField]
    private TextSetter m_fastestRouteText;
    [SerializeField]
    private SetActiveWrapper m_fastestRoute;

    // Only Route Display
    [SerializeField]
    private TextSetter m_onlyRouteSectorName;
    [SerializeField]
    private TextSetter m_onlyRouteText;
    [SerializeField]
    private SetActiveWrapper m_onlyRoute;

    /// <summary>
    /// Named-text key for a line with one jump count, used for the single count of the combined
    /// route and for each of the separate routes.
    /// </summary>
    [SerializeField]
    [NamedText]
    private string m_jumpsFormat;

    /// <summary>
    /// Named-text key taking two jump counts, used only when both routes lead to the same area but
    /// with different jump counts.
    /// </summary>
    [SerializeField]
    [NamedText]
    private string m_jumpsFormatMulti;
	
	[SerializeField]
	private SetActiveWrapper m_routeInfo;
	
	[SerializeField]
	private SetActiveWrapper m_atDestination;

    // Hazard Displays
    [SerializeField]
    private TextSetter m_hazardTextFastest;
    [SerializeField]
    private TextSetter m_hazardTextSafest;
    [SerializeField]
    private TextSetter m_hazardTextOnly;

    [SerializeField]
    private SetActiveWrapper m_hazardFastest;
    [SerializeField]
    private SetActiveWrapper m_hazardSafest;
    [SerializeField]
    private SetActiveWrapper m_hazardOnly;

    // Scanning
    [SerializeField]
    private SetActiveWrapper m_noScanTarget;
    [SerializeField]
    private SetActiveWrapper m_scanTarget;
    [SerializeField]
    private SetActiveWrapper m_scanning;

    [SerializeField]
    private GameObject m_disableInDemo;

	
	/// <summary>
	/// Areas seen by the last Refresh; Update compares the live areas against this pair to decide
	/// whether the route display must be rebuilt.
	/// </summary>
	private AreaData m_lastAreaDataSetForThis;
	private AreaData m_lastAreaDataSetForTarget;
	
	private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_jumpsLine1 = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_jumpsLine2 = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();

    protected override void SetUpInternal(CharacterAvatar forCharacter, Station forStation)
    {
        // A plain cast, so a station that is not a CommsStation throws InvalidCastException here
        // before any button is set up.
        CommsStation commsStation = (CommsStation)forStation;
        m_autoTagButton.SetUpForSkill(m_autoTagSkill, forCharacter, commsStation.GetAutoTagTimer());
        m_callInFightersButton.SetUpForSkill(m_callInFightersSkill, forCharacter, commsStation.GetCallFightersRecharge());
        m_callInCruiserButton.SetUpForSkill(m_callInCruiserSkill, forCharacter, commsStation.GetCallCruiserRecharge());
        m_perfomanceAnalyseButton.SetUpForSkill(m_performanceAnalyseSkill, forCharacter, commsStation.GetPerformanceAnalyseRecharge());
        m_scanButton.SetUpForSkill(m_scanSkill, forCharacter, commsStation.GetScanTimer());
        
        // Refresh also stores the cached area pair, so the first Update does not rebuild the same
        // route display again.
        Refresh();
        RefreshScanInfo();
    }

    private void CallInFriendlyFighters()
    {
        ((CommsStation)GetStation()).DoCallFighters();
    }

	/// <summary>
	/// Reads the current and target areas fresh from the managers, fills the matching layout, and
	/// records both areas for Update's change check.
	/// </summary>
	private void Refresh()
	{
		AreaData current = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();
	    AreaData targetArea = JalreFen.Singleton<ObjectiveManager>.Instance.GetTargetArea();

        // If the current area is the target, we need to display a different message.
		if(current != targetArea)
		{
			m_atDestination.SetActiveFast(false);
			m_routeInfo.SetActiveFast(true);

            // Determine both the Fastest and Safest routes.
            int safestJumps;
            // Each query returns an area and reports its jump count through the out parameter;
            // both are queried even when only one layout will be used.
            AreaData safestDestination = JalreFen.Singleton<AreaManager>.Instance.GetSafestRoute(current, targetArea, out safestJumps);
            int fastestJumps;
            AreaData fastestDestination = JalreFen.Singleton<AreaManager>.Instance.GetFastestRoute(current, targetArea, out fastestJumps);

            // if they are the same, we only need to display one message
		    if (fastestDestination == safestDestination)
		    {
                // display 'only' message
		        m_onlyRoute.SetActiveFast(true);
                m_safestRoute.SetActiveFast(false);
                m_fastestRoute.SetActiveFast(false);

                // setup 'only' message properly
		        if (safestJumps == fastestJumps)
		        {
		            m_jumpsLine1.SetValue(fastestJumps);
		            m_onlyRouteText.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_jumpsFormat).GetProcessed(m_jumpsLine1.GetProcessed()));
                    m_onlyRouteSectorName.SetText(fastestDestination.GetFullNameFormattedInline());
		        }
		        else
		        {
		            m_jumpsLine1.SetValue(fastestJumps);
		            m_jumpsLine2.SetValue(safestJumps);
		            m_onlyRouteText.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_jumpsFormatMulti).GetProcessed(
                        m_jumpsLine1.GetProcessed(),
                        m_jumpsLine2.GetProcessed()));
                    m_onlyRouteSectorName.SetText(fastestDestination.GetFullNameFormattedInline());
		        }

                // handle threat warning.
                Transform hierarchy = JalreFen.Singleton<AreaManager>.Instance.GetSpawningHierarchy(fastestDestination, true);

                // first check if it's harder than currently
                if(hierarchy.GetComponentInChildren<MissionAreaDifficultyInformation>(true) != null)
                {
                    m_hazardOnly.SetActiveFast(true);
                    m_hazardTextOnly.SetTextFromLanguageString("area_display_warning_enemies");
                }
                else if (fastestDestination.ShowWarningOnEnter()) //  then check if it's flagged for warning
		        {
                    m_hazardOnly.SetActiveFast(true);
                    m_hazardTextOnly.SetText(fastestDestination.GetWarningText());
                }
		        else
		        {
                    m_hazardOnly.SetActiveFast(false); // no warning, hide text
                }

		    }
		    else
		    {
		        //Fill out data
                m_jumpsLine1.SetValue(fastestJumps);
                m_jumpsLine2.SetValue(safestJumps);
                
                m_onlyRoute.SetActiveFast(false);
                m_safestRoute.SetActiveFast(true);
                m_fastestRoute.SetActiveFast(true);
                
		        m_fastestRouteText.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_jumpsFormat).GetProcessed(
		            m_jumpsLine1.GetProcessed()));
                m_fastestRouteSectorName.SetText(fastestDestination.GetFullNameFormattedInline());
		        m_safestRouteText.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_jumpsFormat).GetProcessed(m_jumpsLine2.GetProcessed()));
                m_safestRouteSectorName.SetText(safestDestination.GetFullNameFormattedInline());

                // handle threat warning for fastest
		        Transform hierarchy = JalreFen.Singleton<AreaManager>.Instance.GetSpawningHierarchy(fastestDestination, true);

                // first check if it's harder than currently
		        if (hierarchy.GetComponentInChildren<MissionAreaDifficultyInformation>(true) != null)
		        {
		            m_hazardFastest.SetActiveFast(true);
		            m_hazardTextFastest.SetTextFromLanguageString("area_display_warning_enemies");
		        }
                else if (fastestDestination.ShowWarningOnEnter()) // then check if it's flagged for warning
		        {
		            m_hazardFastest.SetActiveFast(true);
		            m_hazardTextFastest.SetText(fastestDestination.GetWarningText());
		        }
                else // no warning, hide text
                {
                    m_hazardFastest.SetActiveFast(false);
                }

		        // handle threat warning for safest

                // first check if it's harder than currently
                hierarchy = JalreFen.Singleton<AreaManager>.Instance.GetSpawningHierarchy(safestDestination, true);
                if (hierarchy.GetComponentInChildren<MissionAreaDifficultyInformation>(true) != null)
		        {
		            m_hazardSafest.SetActiveFast(true);
		            m_hazardTextSafest.SetTextFromLanguageString("area_display_warning_enemies");
		        }
		        else if (safestDestination.ShowWarningOnEnter()) // then check if it's flagged for warning
		        {
		            m_hazardSafest.SetActiveFast(true);
		            m_hazardTextSafest.SetText(safestDestination.GetWarningText());
		        }
		        else // no warning, hide text
		        {
                    m_hazardSafest.SetActiveFast(false);
		        }

		    }
        }
		else
		{
			// Only the outer route block is hidden here; the route and hazard widgets inside it
			// keep whatever state the last route layout gave them.
			m_atDestination.SetActiveFast(true);
			m_routeInfo.SetActiveFast(false);
		}

		// Stored in every branch, so arriving at the target also stops further rebuilds until an
		// area changes.
		m_lastAreaDataSetForThis = current;
		m_lastAreaDataSetForTarget = targetArea;
	}
	
	/// <summary>
	/// Exactly one of the three scan views is active: a running scan timer takes precedence over
	/// CanScan, and the no-target view is the fallback.
	/// </summary>
	private void RefreshScanInfo()
    {
        CommsStation commsStation = (CommsStation)GetStation();
        if (commsStation.GetScanTimer().GetCurrentState() == SystemTimedSkill.SkillState.Running)
        {
            m_scanning.SetActiveFast(true);
            m_noScanTarget.SetActiveFast(false);
            m_scanTarget.SetActiveFast(false);
        }
        else if (commsStation.CanScan())
        {
            m_scanning.SetActiveFast(false);
            m_noScanTarget.SetActiveFast(false);
            m_scanTarget.SetActiveFast(true);
        }
        else
        {
            m_scanning.SetActiveFast(false);
            m_noScanTarget.SetActiveFast(true);
            m_scanTarget.SetActiveFast(false);
        }
    }
	
	/// <summary>
	/// Polls the managers every frame instead of reacting to events, so the area lookups here run
	/// each frame even when nothing changes.
	/// </summary>
	private void Update()
	{
		//check that we still need to be updating.
		AreaData current = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();
        AreaData targetArea = JalreFen.Singleton<ObjectiveManager>.Instance.GetTargetArea();
		
		if(current != m_lastAreaDataSetForThis || targetArea != m_lastAreaDataSetForTarget)
		{
			Refresh();
		}
		
		// Runs unconditionally because the scan timer and scan availability can change without any
		// area change.
		RefreshScanInfo();
	}
}
