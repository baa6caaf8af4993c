/*
 * Reads the campaign research value and runs every action of the last entry in m_choices whose
 * m_minResearch that value meets. When no entry qualifies, nothing runs.
 */
using UnityEngine;

public class MissionEventActionSelectActionFromCampaignProgress : MissionEventAction
{
	[System.Serializable]
	public class EventAction 
	{
		[SerializeField]
		public MissionEventAction[] m_eventAction;
		[SerializeField]
		public int m_minResearch;
	}

	[SerializeField]
	EventAction[] m_choices;


	public override void PerformAction() {
		EventAction chosenAction = null;

		int research = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetResearch();

		// The last match in array order wins. With thresholds 0, 5 and 10 and research 7, the
		// entry with threshold 5 is chosen.
		foreach ( EventAction ea in m_choices) {
			if ( research >= ea.m_minResearch ) {
				chosenAction = ea;
			}
		}

		if ( chosenAction != null ) {
			foreach (MissionEventAction e in chosenAction.m_eventAction) {
				e.PerformAction();
			}
		}
	}
}
