/*
 * Fires a music selection trigger and holds it until the current area changes. A coroutine that
 * polls once per frame then untriggers it.
 */
using UnityEngine;
using System.Collections;


public class MissionEventActionTriggerMusicArea : MissionEventAction
{
	[SerializeField]
	MusicSelectionRuleTriggerName m_trigger;


	public override void PerformAction() {
		JalreFen.Singleton<MusicSelectionRules>.Instance.Trigger(m_trigger);

		StartCoroutine(WaitUntilAreaChange());
	}


	private IEnumerator WaitUntilAreaChange() {
		// The area is captured once at the start and compared by reference on each later frame.
		AreaData currentArea = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();

		while (currentArea == JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData()) {
			yield return null;
		}

		JalreFen.Singleton<MusicSelectionRules>.Instance.Untrigger(m_trigger);
	}
}
