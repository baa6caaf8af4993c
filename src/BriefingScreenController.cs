/*
 * Drives the briefing screen, where the player picks a campaign mission or looks at a known
 * champion and then launches the chosen mission. Init builds one button for each offered mission.
 * Each button gets a random seed, and that seed is reused for the mission's data, title, rewards
 * and hologram so that all shown details match. Start builds the champion buttons. SelectMission
 * and SelectChampion each clear the other before they fill their panel and place a hologram under
 * the shared anchor. Update reads the flags they set to animate the hologram blend, and
 * StartMission saves the game and loads the mission with the selected pairing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BriefingScreenController : MonoBehaviour {

  [SerializeField]
  LayoutController m_buttonLayoutControl;

  [SerializeField]
  GameObject m_missionButtonPrefab;

  [SerializeField]
  GameObject m_missionSelectedHierarchy;

  [SerializeField]
  TextSetter m_briefingText;

  [SerializeField]
  TextSetter m_missionTitleText;

  [SerializeField]
  TextSetter m_missionAdditionalText;

  [SerializeField]
  UISelectable m_playMissionButton;

  [SerializeField]
  TextSetter m_missionRewardCreditsText;

  [SerializeField]
  TextSetter m_missionRewardResearchText;

  [SerializeField]
  GameObject[] m_riskObjects;

  [SerializeField]
  BattleStationCrewMovementArea m_movementArea;

  [SerializeField]
  GameObject m_missionsHierarchy;

  [SerializeField]
  GameObject m_championsHierarchy;

  [SerializeField]
  GameObject m_championIsSelectedHierarchy;

  [SerializeField]
  GameObject[] m_championThreatLevels;

  [SerializeField]
  TextSetter m_championName;

  [SerializeField]
  TextSetter m_championDescription;

  [SerializeField]
  TextSetter m_championRewardResearch;

  [SerializeField]
  TextSetter m_championRewardFunds;

  [SerializeField]
  GameObject m_championButtonPrefab;

  [SerializeField]
  LayoutGrid m_championButtonLayout;

  [SerializeField]
  CampaignMapRoutePreviewDisplay[] m_mapRouteDisplay;

  [SerializeField]
  UIInteractionFilterHookToEvent m_backButtonHook;
  [SerializeField]
  Transform m_hologramObjectTransform;
  [SerializeField]
  TextSetter m_hologramObjectText;
  [SerializeField]
  Renderer m_hologramPortrait;
  [SerializeField]
  Renderer m_hologramMainMesh;

  /// <summary>
  /// Links one offered mission to the data generated from its seed and to its button, so a later
  /// click or launch reuses exactly what the button shows.
  /// </summary>
  class CampaignMissionPairing {
    public CampaignMissionData m_campaignMission;
    public MissionData         m_missionData;
    public TwoStateButton      m_button;
    public int                 m_seed;
  }

  /// <summary>
  /// Holds the pairings in sorted display order. Reset destroys their buttons before it clears this
  /// list.
  /// </summary>
  List<CampaignMissionPairing>              m_missionPairing           = new List<CampaignMissionPairing>( );
  List<TwoStateButton>                      m_createdChampionButtons   = new List<TwoStateButton>( );
  /// <summary>
  /// Both formatters are shared by mission and champion selection. The "{0:N0}" format prints whole
  /// numbers with group separators and no decimals.
  /// </summary>
  ProcessedLanguageDataHelpers.ProcessedLanguageInt m_creditsReward    = new ProcessedLanguageDataHelpers.ProcessedLanguageInt( "{0:N0}", true );

  ProcessedLanguageDataHelpers.ProcessedLanguageInt m_researchReward     = new ProcessedLanguageDataHelpers.ProcessedLanguageInt( "{0:N0}", true );

  [SerializeField]
  GameObject m_crewNotFullMessage;

  /// <summary>
  /// This is set to true here but is not read by any code in this class.
  /// </summary>
  bool m_isShowingMissions = true;
  bool m_hasInitialised;
  /// <summary>
  /// Tells Update whether the hologram should cross-fade between the model and the map (true) or
  /// stay fixed on the model (false, for champions).
  /// </summary>
  bool m_hasHologramMap = true;

  CampaignMissionPairing m_currentlySelected;

  bool       m_hasHologramModel;
  /// <summary>
  /// The current blend value, kept between 0 and 1, which Update writes to the hologram shader
  /// every frame.
  /// </summary>
  float      m_currentFadeT;
  /// <summary>
  /// Seconds to wait before the next cross-fade leg starts. ClearPrevious sets it to zero so the
  /// first fade begins at once.
  /// </summary>
  float      m_currentCrossFadeCountdown;
  /// <summary>
  /// Holds 0 or 1 and gives the direction of the current cross-fade leg.
  /// </summary>
  float      m_currentFadeTarget;
  GameObject m_currentlyShownHologram;

  /// <summary>
  /// Awake runs before OnEnable and Start, so the mission buttons exist before OnEnable calls Init
  /// again. That second call is then a no-op.
  /// </summary>
  void Awake( ) {
    m_backButtonHook.OnAction += ( ) => SelectMission( null );
    // Gives this renderer its own copy of the material, so that setting portrait textures later
    // does not change the shared material asset.
    m_hologramPortrait.sharedMaterial = GameObject.Instantiate( m_hologramPortrait.sharedMaterial );

    Init( );
    SelectMission( null );
  }

  /// <summary>
  /// Rebuilds every mission button with new seeds, so the offered missions can come back with
  /// different generated details.
  /// </summary>
  public void UpdateMissionSelection( ) {
    Reset( );
    SelectMission( null );
  }

  bool m_hasGeneratedDebug;

  /// <summary>
  /// For every mission and then every champion, it fills the crew with one member per required
  /// role, resets the ship, and records a completion or a defeat. After that it starts the credits.
  /// </summary>
  void DoDebugCredits( ) {
    var missions = JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode( ).GetCampaignData( ).GetAllMissionData( );
    var save     = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData( ).GetData( );
    foreach( var mission in missions ) {
      save.ClearCrew( );
      foreach( var role in JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode( ).GetRequiredRoles( ) ) {
        save.AddCrewMember( new CrewMemberData( role ) );
      }
      save.ResetShip( );
      save.AddMissionCompleted( mission );
    }

    var champions = JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode( ).GetCampaignData( ).GetAllChampions( );
    foreach( var champion in champions ) {
      save.ClearCrew( );
      foreach( var role in JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode( ).GetRequiredRoles( ) ) {
        save.AddCrewMember( new CrewMemberData( role ) );
      }
      save.ResetShip( );
      save.AddChampionDefeated( champion );
    }

    JalreFen.Singleton<BattleStationGameFlow>.Instance.DoCredits( );
     
  }


  /// <summary>
  /// Runs after OnEnable on the first activation, so the SelectChampion(null, null) call in that
  /// first OnEnable finds no champion buttons yet.
  /// </summary>
  void Start( ) {
    m_playMissionButton.OnClick += StartMission;
    var pcd           = JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode( ).GetCampaignData( ).GetAllChampions( );
    var canSurvive    = JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode( ).GetCampaignData( ).GetPotentialChampions( );
    var save          = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData( ).GetData( );
    // A champion is listed if it has been defeated or appears in the potential list. Defeated
    // champions are set up with a defeated flag, and any others are skipped.
    foreach( var champion in pcd ) {
      bool isKnown   = false;
      bool isDefeat  = false;
      if( save.HasChampionBeenDefeated( champion.GetUniqueIdentifier( ) ) ) {
        isKnown  = true;
        isDefeat = true;
      } else if( canSurvive.Contains( champion ) ) {
        isKnown = true;
      }

      if( isKnown ) {
        var instance = GameObject.Instantiate( m_championButtonPrefab );
        instance.transform.parent = m_championButtonLayout.transform;
        instance.GetComponent<BriefingChampionInfo>( ).SetUp( champion, isDefeat );
        var tsb = instance.GetComponent<TwoStateButton>( );
        m_createdChampionButtons.Add( tsb );

        // Copies the champion and button into locals so that each click handler selects its own
        // champion.
        var thisChampion          = champion;
        tsb.OnClick += ( ) => SelectChampion( thisChampion, tsb );
      }
    }

    m_championButtonLayout.RepositionChildren( );
  }

  /// <summary>
  /// When button is null, no champion button stays highlighted. When pcd is null, the champion
  /// panel is hidden but the hologram is not destroyed here.
  /// </summary>
  void SelectChampion( PhasmidChampionData pcd, TwoStateButton button ) {
    foreach( var createdButton in m_createdChampionButtons ) {
      createdButton.SetHighlighted( createdButton == button );
    }

    if( pcd != null ) {
      // Clears any mission selection and destroys its hologram before the champion hologram is
      // created.
      SelectMission( null );
      m_championIsSelectedHierarchy.SetActive( true );
      m_championName.SetTextFromLanguageString( pcd.GetName( ) );
      // The champion's name text is passed as the argument when the description is processed.
      m_championDescription.SetText(
          JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText( pcd.GetDescription( ) ).GetProcessed(
            JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText( pcd.GetName( ) ).GetProcessed( )
          )
        );
      m_creditsReward.SetValue( pcd.GetRewardCredits( ) );
      m_championRewardFunds.SetText( m_creditsReward.GetProcessed( ) );

      m_researchReward.SetValue( pcd.GetRewardResearch( ) );
      m_championRewardResearch.SetText( m_researchReward.GetProcessed( ) );

      var hp = pcd.GetHologramPrefab( );
      m_currentlyShownHologram = GameObject.Instantiate( hp, m_hologramObjectTransform );
      m_currentlyShownHologram.transform.localPosition = Vector3.zero;
      m_currentlyShownHologram.transform.localRotation = Quaternion.identity;
      var portrait                                     = pcd.GetCharacterIcon( );
      m_hologramPortrait.enabled                       = true;
      m_hologramPortrait.sharedMaterial.mainTexture    = portrait;
      m_hologramObjectText.SetText( JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText( pcd.GetName( ) ).GetProcessed( ) );
      // A champion shows only its model: there is no map cross-fade. Starting the blend at 1 shows
      // the model fully at once, with no fade-in.
      m_hasHologramMap   = false;
      m_hasHologramModel = true;
      m_currentFadeT     = 1;
    } else {
      m_hasHologramMap = true;
      m_hasHologramModel = false;
      m_championIsSelectedHierarchy.SetActive( false );
    }
  }

  /// <summary>
  /// Destroys the existing mission buttons and clears the init flag so that Init builds the list
  /// again.
  /// </summary>
  public void Reset( ) {
    foreach( var pair in m_missionPairing ) {
      Destroy( pair.m_button.gameObject );
    }
    m_missionPairing.Clear( );
    m_hasInitialised = false;
    Init( );
  }

  /// <summary>
  /// Sorts by higher risk first. Within the same risk, critical missions come first, and then
  /// missions not yet played come before played ones. Dynamic missions never count as played.
  /// </summary>
  int SortMissions( CampaignMissionData a, CampaignMissionData b ) {
    bool aIsPlayed = !a.IsDynamic( ) && JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData( ).GetData( ).GetCompletedMissions( ).Contains( a.m_uniqueReference );
    bool bIsPlayed = !b.IsDynamic( ) && JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData( ).GetData( ).GetCompletedMissions( ).Contains( b.m_uniqueReference );
    if( a.m_riskValue == b.m_riskValue ) {
      if( a.m_isCriticalMission != b.m_isCriticalMission ) {
        if( a.m_isCriticalMission ) {
          return -1;
        } else {
          return 1;
        }
      } else {
        if( aIsPlayed != bIsPlayed ) {
          if( aIsPlayed ) {
            return 1;
          } else {
            return -1;
          }
        } else {
          return 0;
        }
      }
    } else {
      // Example: if a has risk 3 and b has risk 1, this returns 1 - 3 = -2, so a sorts first.
      return b.m_riskValue - a.m_riskValue;
    }
  }

  void Init( ) {
    if( !m_hasInitialised ) {
      var missionSelection = JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode( ).GetCampaignData( ).GetMissionSelection( );
      // List.Sort is not stable, so missions that compare as equal may appear in any order.
      missionSelection.Sort( SortMissions );
      foreach( CampaignMissionData cmd in missionSelection ) {
        cmd.ClearCache( );
      }
      foreach( var cmd in missionSelection ) {
        var pairing = new CampaignMissionPairing( );
        pairing.m_campaignMission = cmd;
        // The random range has an exclusive upper bound, so seeds run from 0 to 99999. The same
        // seed is passed to GetMissionData and to the button's SetUp.
        pairing.m_seed            = UnityEngine.Random.Range( 0, 100000 );
        pairing.m_missionData     = cmd.GetMissionData( pairing.m_seed );
        var instance = GameObject.Instantiate( m_missionButtonPrefab );
        instance.transform.parent = m_buttonLayoutControl.transform;
        pairing.m_button          = instance.GetComponent<TwoStateButton>( );
        instance.GetComponent<MissionSelectionButton>( ).SetUp( cmd, pairing.m_seed );

        // Copies the pairing into a local so that each click handler selects its own pairing.
        var cmpThis              = pairing;
        pairing.m_button.OnClick += ( ) => SelectMission( cmpThis );
        m_missionPairing.Add( pairing );
      }
      m_buttonLayoutControl.RepositionChildren( );
      m_hasInitialised = true;
    }
  }
  /// <summary>
  /// Needs m_currentlySelected to be set. The play button is only enabled while a mission is
  /// selected and the crew is full.
  /// </summary>
  void StartMission( ) {
    JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData( ).Save( );
    JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData( ).Save( );
    JalreFen.Singleton<CurrentGameState>.Instance.SetCurrentMissionData( m_currentlySelected.m_campaignMission, m_currentlySelected.m_missionData, m_currentlySelected.m_seed );
    JalreFen.Singleton<GameSceneLoader>.Instance.LoadToScene( "InGameMission" );
  }
  /// <summary>
  /// Destroys the current hologram and resets the blend state. Callers then set the flags for
  /// whatever is selected next.
  /// </summary>
  void ClearPrevious( ) {
    if( m_currentlyShownHologram != null ) {
      Destroy( m_currentlyShownHologram );
      if( m_currentlySelected != null ) {
        // Releases the preview portrait that SelectMission marked as in use for this seed. That
        // mark is only set when a hologram was created, which is the case this branch handles.
        m_currentlySelected.m_campaignMission.SetHologramPreviewPortraitInUse( m_currentlySelected.m_seed, false );
      }
      m_hologramPortrait.enabled = false;
    }

    m_hasHologramModel       = false;
    m_currentFadeTarget      = 0;
    m_currentCrossFadeCountdown = 0;
  }
  /// <summary>
  /// Passing null clears the mission selection.
  /// </summary>
  void SelectMission( CampaignMissionPairing selected ) {
    ClearPrevious( );
    m_currentlySelected = selected;
    if( selected != null ) {
      // This must run before m_hasHologramModel is set below, because SelectChampion(null, null)
      // sets that flag back to false.
      SelectChampion( null, null );
      m_hasHologramMap = true;
      var missionHologram = selected.m_campaignMission.GetHologramPreviewObject( selected.m_seed );
      if( missionHologram != null ) {
        m_currentlyShownHologram = GameObject.Instantiate( missionHologram, m_hologramObjectTransform );
        m_currentlyShownHologram.transform.localPosition = Vector3.zero;
        m_currentlyShownHologram.transform.localRotation = Quaternion.identity;
        var portrait                                     = selected.m_campaignMission.GetHologramPreviewPortrait( selected.m_seed );
        // The in-use mark stays until ClearPrevious releases it on the next selection.
        selected.m_campaignMission.SetHologramPreviewPortraitInUse( selected.m_seed, true );
        if( portrait == null ) {
          m_hologramPortrait.enabled = false;
        } else {
          m_hologramPortrait.enabled                    = true;
          m_hologramPortrait.sharedMaterial.mainTexture = portrait;
        }
        m_hologramObjectText.SetText( selected.m_campaignMission.GetHologramPreviewObjectTitle( selected.m_seed ) );

        m_hasHologramModel = true;
      } else {
        m_hologramPortrait.enabled = false;
        m_hologramObjectText.SetText( ProcessedLanguageData.ProcessedString.Empty );
      }

      // Only the route displays whose start area matches the mission's start area are shown and
      // given the mission.
      foreach( var map in m_mapRouteDisplay ) {
        if( map.IsForStartArea( selected.m_missionData.GetStartArea( ) ) ) {
          map.gameObject.SetActive( true );
          map.SetMission( selected.m_missionData );
        } else {
          map.gameObject.SetActive( false );
        }
      }

      m_missionSelectedHierarchy.SetActive( true );
      foreach( var pair in m_missionPairing ) {
        pair.m_button.SetHighlighted( pair == selected );
        pair.m_button.SetIsDefault( pair == selected );
      }

      m_briefingText.SetText( selected.m_campaignMission.GetBriefingText( selected.m_seed ) );
      m_missionTitleText.SetText( selected.m_campaignMission.GetMissionTitle( selected.m_seed ) );
      m_missionAdditionalText.SetText( selected.m_campaignMission.GetAdditionalRewardInfo( selected.m_seed ) );

      int timesCompleted = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData( ).GetData( ).GetTimesCompleted( selected.m_campaignMission );

      m_creditsReward.SetValue( selected.m_campaignMission.GetRewardsCredits( selected.m_seed ) );
      m_researchReward.SetValue( selected.m_campaignMission.GetRewardsResearch( selected.m_seed, timesCompleted ) );

      m_missionRewardCreditsText.SetText( m_creditsReward.GetProcessed( ) );
      m_missionRewardResearchText.SetText( m_researchReward.GetProcessed( ) );

      // Play is allowed only when the crew count equals the number of required roles.
      if( JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData( ).GetData( ).GetAllCrew( ).Count == JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode( ).GetRequiredRoles( ).Length ) {
        m_playMissionButton.SetInteractionEnabled( true );
      } else {
        m_playMissionButton.SetInteractionEnabled( false );
      }

      // Only the object whose index equals the risk value is shown. A risk value outside the array
      // shows none.
      for( int i = 0; i < m_riskObjects.Length; ++i ) {
        m_riskObjects[i].SetActive( i == selected.m_campaignMission.m_riskValue );
      }
    } else {
      m_playMissionButton.SetInteractionEnabled( false );
      m_missionSelectedHierarchy.SetActive( false );
      Destroy( m_currentlyShownHologram );
      foreach( var pair in m_missionPairing ) {
        pair.m_button.SetHighlighted( false );
      }
      if( m_missionPairing.Count > 0 ) {
        var area = m_missionPairing[0].m_missionData.GetStartArea( );
        foreach( var map in m_mapRouteDisplay ) {
          map.ResetNoMission( );
          if( map.IsForStartArea( area ) ) {
            map.gameObject.SetActive( true );
          } else {
            map.gameObject.SetActive( false );
          }
        }
      }
    }
  }

  /// <summary>
  /// Resets every route display and shows only those for the given area.
  /// </summary>
  public void SetMapRouteDisplay( AreaData ad ) {
    foreach( var map in m_mapRouteDisplay ) {
      map.ResetNoMission( );
      if( map.IsForStartArea( ad ) ) {
        map.gameObject.SetActive( true );
      } else {
        map.gameObject.SetActive( false );
      }
    }
  }

  void OnDisable( ) {
    JalreFen.Singleton<BattleStationCrewSpawner>.Instance.DoIdleNavigation( );
  }

  /// <summary>
  /// Moves the crew from the area's starting positions to its walk positions, and shows the warning
  /// when the crew count differs from the number of required roles.
  /// </summary>
  void OnEnable( ) {

    JalreFen.Singleton<BattleStationCrewSpawner>.Instance.WarpAndWalk( m_movementArea.GetStartingPositions( ), m_movementArea.GetWalkPositions( ) );
    if( JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData( ).GetData( ).GetAllCrew( ).Count != JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode( ).GetRequiredRoles( ).Length ) {
      m_crewNotFullMessage.SetActive( true );
    } else {
      m_crewNotFullMessage.SetActive( false );
    }

    // Clears both selections each time the screen opens.
    Init( );
    SelectChampion( null, null );
    SelectMission( null );
  }
  /// <summary>
  /// With no model, the blend falls to 0 at 2 per second, taking 0.5 s from 1. With a model and no
  /// map, it rises to 1 at the same speed.
  /// </summary>
  void Update( ) {
    if( m_hasHologramModel == false ) {
      if( m_currentFadeT > 0 ) {
        m_currentFadeT -= 2 * Time.deltaTime;
        if( m_currentFadeT < 0 ) {
          m_currentFadeT = 0;
        }
      }
    } else {
      if( m_hasHologramMap == false ) {
        if( m_currentFadeT < 1 ) {
          m_currentFadeT += 2 * Time.deltaTime;
          if( m_currentFadeT > 1 ) {
            m_currentFadeT = 1;
          }
        }
      } else {
        // The cross-fade moves from 1 to 0 over 1 s, waits 5 s, moves back to 1 over 1 s, waits 5
        // s, and repeats.
        m_currentCrossFadeCountdown -= Time.deltaTime;
        if( m_currentCrossFadeCountdown < 0 ) {
          if( m_currentFadeTarget == 0 ) {
            if( m_currentFadeT >= 0 ) {
              m_currentFadeT -= 1 * Time.deltaTime;
              if( m_currentFadeT <= 0 ) {
                m_currentFadeT = 0;
                m_currentFadeTarget = 1;
                m_currentCrossFadeCountdown = 5;
              }
            }
          } else {
            if( m_currentFadeT <= 1 ) {
              m_currentFadeT += 1 * Time.deltaTime;
              if( m_currentFadeT >= 1 ) {
                m_currentFadeT = 1;
                m_currentFadeTarget = 0;
                m_currentCrossFadeCountdown = 5;
              }
            }
          }
        }
      }
    }
    // Writes to the shared material, so every renderer that uses this material gets the same
    // blend.
    m_hologramMainMesh.sharedMaterial.SetFloat( "_Blend", m_currentFadeT );
  }
}
