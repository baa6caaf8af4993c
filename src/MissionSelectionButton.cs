/*
 * Fills one mission's button using the seed it was given. It sets the title and the risk marker,
 * and shows badges for rescue and champion-only missions.
 */
using UnityEngine;

public class MissionSelectionButton : MonoBehaviour {

  [SerializeField]
  TextSetter m_titleText;

  [SerializeField]
  SetActiveWrapper[] m_riskHierarchies;

  [SerializeField]
  SetActiveWrapper m_rescue;

  [SerializeField]
  SetActiveWrapper m_champion;

  [SerializeField]
  SetActiveWrapper m_replay;

  [SerializeField]
  SetActiveWrapper m_critical;

  [SerializeField]
  LayoutGrid m_iconLayoutGrid;

  public void SetUp( CampaignMissionData cmd, int seed ) {
    m_titleText.SetText( cmd.GetMissionTitle( seed ) );
    for( int i = 0; i < m_riskHierarchies.Length; ++i ) {
      m_riskHierarchies[i].SetActiveFast( cmd.m_riskValue == i );
    }
    bool isDone = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData( ).GetData( ).GetCompletedMissions( ).Contains( cmd.m_uniqueReference );
    // Replay shows only for completed missions that are not dynamic. Critical shows only while a
    // critical mission is not yet completed.
    m_replay.SetActiveFast( isDone && !cmd.IsDynamic( ) );
    m_champion.SetActiveFast( cmd.m_isChampionObjectiveOnly );
    m_rescue.SetActiveFast( cmd.m_isRescueMission );
    m_critical.SetActiveFast( cmd.m_isCriticalMission && !isDone );
    // Repositions the icons after they are toggled, so the visible ones pack together.
    m_iconLayoutGrid.RepositionChildren( );

  }
}
