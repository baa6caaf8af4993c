using System.Collections.Generic;
using JalreFen;
using UnityEngine;

public class CrewSpawner : MonoBehaviour
{
  [SerializeField]
  private GameObject m_crewmanPrefab;
  [SerializeField]
  private GameObject m_crewUIPanelPrefab;
  [SerializeField]
  private Transform m_uiHierarchy;
  [SerializeField]
  private LayoutGrid m_panelLayoutGrid;
  [SerializeField]
  private MusicSelectionRuleTriggerName m_crewLost;
  [SerializeField]
  private MusicSelectionRuleTriggerName m_crewLostMultiple;
  [SerializeField]
  private UIInteractionFilterButtonPressForUISelectable[] m_shortcutButtons;
  private List<CharacterAvatar> m_spawnedCrew = new List<CharacterAvatar>();
  private List<CrewMemberDisplayUIPanel> m_spawnedDisplays = new List<CrewMemberDisplayUIPanel>();
  private bool m_crewLostTriggered;
  private bool m_crewLostMultipleTriggered;

  /// <summary>
  /// For each saved crew member, creates an avatar and its UI panel, links the two, and places role
  /// holders at their starting stations.
  /// </summary>
  public void Spawn(PlayerShipSpawner forShip)
  {
    List<CrewMemberData> allCrew = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetAllCrew();
    for (int index1 = 0; index1 < allCrew.Count; ++index1)
    {
      CrewMemberData crewMemberData = allCrew[index1];
      GameObject instance = Object.Instantiate<GameObject>(this.m_crewmanPrefab);
      CharacterAvatar component1 = instance.GetComponent<CharacterAvatar>();
      component1.SetUpFromMemberData(crewMemberData);
      instance.GetComponent<CharacterMovementController>().SetNavMeshArea(forShip.GetShipSystems().GetDefaultNavMeshArea());
      this.m_spawnedCrew.Add(component1);
      // The avatar is parented to the ship systems at local origin first. Crew given a starting
      // station are then warped into place below.
      instance.transform.parent = forShip.GetShipSystems().transform;
      instance.transform.localPosition = Vector3.zero;
      GameObject instance2 = Object.Instantiate<GameObject>(this.m_crewUIPanelPrefab);
      CrewMemberDisplayUIPanel component2 = instance2.GetComponent<CrewMemberDisplayUIPanel>();
      // Panel numbers start at 1, while the loop index starts at 0.
      component2.Setup(index1 + 1, component1);
      component2.transform.parent = this.m_uiHierarchy;
      this.m_spawnedDisplays.Add(component2);
      component1.GetComponent<HintArrowNamedPointable>().SetName("CrewMember_" + crewMemberData.GetRolePrimary().GetRoleType());
      instance2.GetComponent<HintArrowNamedPointable>().SetName("Panel_" + crewMemberData.GetRolePrimary().GetRoleType());
      component1.GetComponentInChildren<CharacterSelectable>(true).SetMatchingUISelectable(instance2.GetComponentInChildren<CrewMemberUISelectable>(true));
      instance2.GetComponentInChildren<CrewMemberUISelectable>(true).SetMatchingSelectable(component1.GetComponentInChildren<CharacterSelectable>(true));
      // There must be at least as many shortcut buttons as saved crew, or this indexing throws.
      this.m_shortcutButtons[index1].SetUISelectable(instance2.GetComponentInChildren<CrewMemberUISelectable>(true));
    }
    Station[] startingStations = forShip.GetShipSystems().GetShipStations().GetStartingStations();
    List<CharacterAvatar> all = new List<CharacterAvatar>();
    all.AddRange(this.m_spawnedCrew);
    // Each starting station takes the first unassigned crew member whose primary role matches.
    // Removing that member from the list stops them being given a second station.
    foreach (Station stat in startingStations)
    {
      stat.GetAssociatedRoleType();
      CharacterAvatar characterAvatar = null;
      foreach (CharacterAvatar element in all)
      {
        if (element.GetCrewMemberData().GetRolePrimary().GetRoleType() == stat.GetAssociatedRoleType().GetIdentifierName())
        {
          characterAvatar = element;
          break;
        }
      }
      if (characterAvatar != null)
      {
        all.Remove(characterAvatar);
        InteractionPosition interactionStartPosition = stat.GetInteractionStartPosition();
        InteractiveItem.InteractionOption interaction = stat.GetInteraction(characterAvatar);
        characterAvatar.GetMovementController().WarpToPosition(forShip.GetShipSystems().WorldToNavMeshPoint(interactionStartPosition.transform.position), interactionStartPosition.transform, false);
        InteractiveItem.InteractionContract iaContract = stat.CreateContract(characterAvatar, interaction);
        characterAvatar.GetInMissionController().GiveInteractionOrder(iaContract);
        characterAvatar.GetMovementController().SetInitialRoom(stat.GetRoomAreaOverride());
      }
    }
    // Panels are arranged only after all of them have been parented.
    this.m_panelLayoutGrid.RepositionChildren();
  }

  public List<CharacterAvatar> GetAllCrew()
  {
    return this.m_spawnedCrew;
  }

  public bool IsCrewMember(CharacterAvatar ca)
  {
    return this.m_spawnedCrew.Contains(ca);
  }

  public CharacterAvatar GetCrewFor(CrewMemberData cmd)
  {
    foreach (CharacterAvatar characterAvatar in this.m_spawnedCrew)
    {
      if (characterAvatar.GetCrewMemberData() == cmd)
        return characterAvatar;
    }
    return null;
  }

  public List<CharacterAvatar> GetAllCrewMembersForPrimaryRole(CrewRoleTypeData roleType)
  {
    List<CharacterAvatar> avatarList = new List<CharacterAvatar>();
    foreach (CharacterAvatar characterAvatar in this.m_spawnedCrew)
    {
      if (characterAvatar.GetCrewMemberData().GetRolePrimary().GetRoleType() == roleType.GetIdentifierName())
        avatarList.Add(characterAvatar);
    }
    return avatarList;
  }

  /// <summary>
  /// Updates health for all crew. Each music cue fires at most once per spawner: the single-loss
  /// cue when exactly one is dead, and the multiple-loss cue when two or more are.
  /// </summary>
  private void Update()
  {
    int num = 0;
    foreach (CharacterAvatar characterAvatar in this.m_spawnedCrew)
    {
      characterAvatar.GetHealthState().DoHealthUpdate();
      if (characterAvatar.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Dead)
        ++num;
    }
    // When two or more are already dead, the single-loss cue is never triggered.
    if (num == 1)
    {
      if (this.m_crewLostTriggered)
        return;
      Singleton<MusicSelectionRules>.Instance.Trigger(this.m_crewLost);
      this.m_crewLostTriggered = true;
    }
    else
    {
      if (num < 2 || this.m_crewLostMultipleTriggered)
        return;
      Singleton<MusicSelectionRules>.Instance.Trigger(this.m_crewLostMultiple);
      this.m_crewLostMultipleTriggered = true;
    }
  }
}
