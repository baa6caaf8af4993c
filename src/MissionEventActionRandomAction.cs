/*
 * Picks one entry from m_choices by weighted random selection, using each entry's m_chance as its
 * weight. It then performs every action in that entry.
 */
using UnityEngine;

public class MissionEventActionRandomAction : MissionEventAction
{
	[System.Serializable]
	public class EventAction : RandomWeighting.IRandomWeighting {
		[SerializeField]
		public MissionEventAction[] m_eventAction;
		[SerializeField]
		public float m_chance;

		[SerializeField]
		public string m_debugName;

		public float GetRandomWeighting() {
			return m_chance;
		}
	}

	[SerializeField]
	EventAction[] m_choices;


	public override void PerformAction() {
		EventAction forcedAlert = RandomWeighting.GetRandomFromSet(m_choices);

		// The chosen entry's actions run in array order within this same call.
		foreach (MissionEventAction e in forcedAlert.m_eventAction) {
			e.PerformAction();
		}
	}
}
