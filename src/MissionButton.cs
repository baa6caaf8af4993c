/*
 * Draws a seed from 0 to 99999, generates the mission data from that seed, and labels the button
 * with the mission's unique reference. EnterMission is attached to the click in Start.
 */
using UnityEngine;

public class MissionButton : MonoBehaviour {

  [SerializeField]
  StandardButton m_button;

  public event System.Action OnSelectMission;

  CampaignMissionData m_campaignMissionData;
  MissionData m_missionData;

  int m_seed;

  public void Setup( CampaignMissionData cm ) {

    m_seed = UnityEngine.Random.Range( 0, 100000 );

    m_campaignMissionData   = cm;
    m_missionData = cm.GetMissionData( m_seed );
    m_button.SetText( new ProcessedLanguageData.ProcessedString( cm.m_uniqueReference, 0 ) );
  }

  // Use this for initialization
  void Start () {
    m_button.OnClick += this.EnterMission;
  }

  public void EnterMission() {

  }
}
