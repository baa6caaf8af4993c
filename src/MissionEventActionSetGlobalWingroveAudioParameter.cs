/*
 * Fades a global Wingrove audio parameter from its current value to m_value over m_lerpTime
 * seconds, stepping once per frame in a coroutine.
 */
using System.Collections;
using UnityEngine;
using WingroveAudio;

public class MissionEventActionSetGlobalWingroveAudioParameter : MissionEventAction {
	[SerializeField]
	string m_parameter;
	[SerializeField]
	float m_value;
	[SerializeField]
	float m_lerpTime;


	public override void PerformAction() {
		StartCoroutine(DoParameterLerp());
	}

	private IEnumerator DoParameterLerp() {
		GlobalParameter gp = WingroveRoot.Instance.GetGlobalParameter(m_parameter);

		float initialVal =WingroveRoot.Instance.GetParameterAll(gp, null);

		// t/m_lerpTime runs from 0 toward 1. When m_lerpTime is 0 the loop is skipped, and the
		// final set applies m_value at once.
		for (float t = 0; t < m_lerpTime; t+= Time.deltaTime) {
			WingroveRoot.Instance.SetParameterGlobal(gp, Mathf.Lerp(initialVal, m_value, t/m_lerpTime));
			yield return null;
		}
		// Setting the target after the loop ensures it is reached exactly, since the loop stops
		// short of t equal to m_lerpTime.
		WingroveRoot.Instance.SetParameterGlobal(gp, m_value);
	}
}
