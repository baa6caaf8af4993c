/*
 * Fires the configured music selection trigger on the MusicSelectionRules singleton.
 */
using UnityEngine;

public class MissionEventActionTriggerMusic : MissionEventAction {

	[SerializeField]
	MusicSelectionRuleTriggerName m_trigger;


	public override void PerformAction() {
		JalreFen.Singleton<MusicSelectionRules>.Instance.Trigger(m_trigger);
	}
}
