using UnityEngine;

public class MissionEventActionSetJumpgateActive : MissionEventAction
{
	[SerializeField]
	AreaData m_jumpgateArea;
	[SerializeField]
	AreaData m_jumpgateTargetArea;	
	[SerializeField]
	bool m_setActive;

	public override void PerformAction() {
		AreaInformation ai = JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(m_jumpgateArea);

		// Active maps to Available, inactive to Disabled on the waypoint from this area to the
		// target area.
		ai.FindWaypoint(m_jumpgateTargetArea).SetState(m_setActive ?  HyperspaceWaypoint.State.Available : HyperspaceWaypoint.State.Disabled);
	}
}
