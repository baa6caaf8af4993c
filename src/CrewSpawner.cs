/*
 * Spawns one avatar and one UI panel per crew member in the campaign data, links each pair, then
 * seats crew at the ship's starting stations. Spawn must run after the ship exists, since it reads
 * the nav mesh area, stations and transform from the ship systems. The spawned list then backs the
 * lookup methods. Each frame, Update runs every avatar's health update, counts the dead, and fires
 * a one-time music rule for the first loss and another for two or more.
 */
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
  /// <summary>
  /// Kept in campaign order; the entry at index i gets panel number i+1 and shortcut button i.
  /// </summary>
  private List<CharacterAvatar> m_spawnedCrew = new List<CharacterAvatar>();
  private List<CrewMemberDisplayUIPanel> m_spawnedDisplays = new List<CrewMemberDisplayUIPanel>();
  private bool m_crewLostTriggered;
  private bool m_crewLostMultipleTriggered;

  public void Spawn(PlayerShipSpawner forShip)
  {
    List<CrewMemberData> allCrew = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetAllCrew();
    for (int index = 0; index < allCrew.Count; ++index)
    {
      CrewMemberData crewMemberData = allCrew[index];
      // Each avatar starts on the ship's default nav mesh area.
      GameObject avatarObject = Object.Instantiate<GameObject>(this.m_crewmanPrefab);
      CharacterAvatar avatar = avatarObject.GetComponent<CharacterAvatar>();
      avatar.SetUpFromMemberData(crewMemberData);
      avatarObject.GetComponent<CharacterMovementController>().SetNavMeshArea(forShip.GetShipSystems().GetDefaultNavMeshArea());
      this.m_spawnedCrew.Add(avatar);
      avatarObject.transform.parent = forShip.GetShipSystems().transform;
      // The transform.parent setter keeps the world pose, so the local position is reset to put
      // the avatar at the ship's origin before any station warp below.
      avatarObject.transform.localPosition = Vector3.zero;
      GameObject panelObject = Object.Instantiate<GameObject>(this.m_crewUIPanelPrefab);
      CrewMemberDisplayUIPanel panel = panelObject.GetComponent<CrewMemberDisplayUIPanel>();
      // Panels are numbered from 1; the third crew member, for example, gets panel 3.
      panel.Setup(index + 1, avatar);
      panel.transform.parent = this.m_uiHierarchy;
      this.m_spawnedDisplays.Add(panel);
      avatar.GetComponent<HintArrowNamedPointable>().SetName("CrewMember_" + crewMemberData.GetRolePrimary().GetRoleType());
      panelObject.GetComponent<HintArrowNamedPointable>().SetName("Panel_" + crewMemberData.GetRolePrimary().GetRoleType());
      // Links the in-world selectable and the panel's UI selectable in both directions, searching
      // inactive children as well.
      avatar.GetComponentInChildren<CharacterSelectable>(true).SetMatchingUISelectable(panelObject.GetComponentInChildren<CrewMemberUISelectable>(true));
      panelObject.GetComponentInChildren<CrewMemberUISelectable>(true).SetMatchingSelectable(avatar.GetComponentInChildren<CharacterSelectable>(true));
      // Buttons are matched to crew by index, so m_shortcutButtons needs at least as many entries
      // as there are crew.
      this.m_shortcutButtons[index].SetUISelectable(panelObject.GetComponentInChildren<CrewMemberUISelectable>(true));
    }
    // Stations are processed in their listed order. Each takes the first still-unassigned crew
    // member whose primary role matches the station's role identifier. That crew member is then
    // removed from the candidates, so nobody is seated twice. With two stations of one role and
    // only one matching crew member, the first station is filled and the second stays empty.
    Station[] startingStations = forShip.GetShipSystems().GetShipStations().GetStartingStations();
    List<CharacterAvatar> unassignedCrew = new List<CharacterAvatar>();
    unassignedCrew.AddRange(this.m_spawnedCrew);
    foreach (Station station in startingStations)
    {
      station.GetAssociatedRoleType();
      CharacterAvatar matchingCrew = null;
      foreach (CharacterAvatar crewMember in unassignedCrew)
      {
        if (crewMember.GetCrewMemberData().GetRolePrimary().GetRoleType() == station.GetAssociatedRoleType().GetIdentifierName())
        {
          matchingCrew = crewMember;
          break;
        }
      }
      if (matchingCrew != null)
      {
        unassignedCrew.Remove(matchingCrew);
        InteractionPosition interactionStartPosition = station.GetInteractionStartPosition();
        InteractiveItem.InteractionOption interaction = station.GetInteraction(matchingCrew);
        // Warps the crew member to the station's start position, projected onto the nav mesh, and
        // then gives the station interaction order, so the crew member begins in place rather than
        // walking there.
        matchingCrew.GetMovementController().WarpToPosition(forShip.GetShipSystems().WorldToNavMeshPoint(interactionStartPosition.transform.position), interactionStartPosition.transform, false);
        InteractiveItem.InteractionContract iaContract = station.CreateContract(matchingCrew, interaction);
        matchingCrew.GetInMissionController().GiveInteractionOrder(iaContract);
        matchingCrew.GetMovementController().SetInitialRoom(station.GetRoomAreaOverride());
      }
    }
    // Runs once, after every panel has been parented under the UI hierarchy.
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

  /// <summary>
  /// Matches by equality with the avatar's crew data and returns null when no avatar matches.
  /// </summary>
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

  private void Update()
  {
    // Health updates for all crew run here every frame, before the dead are counted.
    int deadCount = 0;
    foreach (CharacterAvatar characterAvatar in this.m_spawnedCrew)
    {
      characterAvatar.GetHealthState().DoHealthUpdate();
      if (characterAvatar.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Dead)
        ++deadCount;
    }
    // Exactly one death fires m_crewLost once, and two or more fire m_crewLostMultiple once. If
    // the count jumps from 0 to 2 in one frame, only the multiple-loss rule fires.
    if (deadCount == 1)
    {
      if (this.m_crewLostTriggered)
        return;
      Singleton<MusicSelectionRules>.Instance.Trigger(this.m_crewLost);
      this.m_crewLostTriggered = true;
    }
    else
    {
      if (deadCount < 2 || this.m_crewLostMultipleTriggered)
        return;
      Singleton<MusicSelectionRules>.Instance.Trigger(this.m_crewLostMultiple);
      this.m_crewLostMultipleTriggered = true;
    }
  }
}
