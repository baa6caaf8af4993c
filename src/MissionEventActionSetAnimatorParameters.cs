/*
 * Applies each configured bool name/value pair to one Animator through SetBool, in array order. A
 * repeated name ends up with its last value.
 */
using UnityEngine;

public class MissionEventActionSetAnimatorParameters : MissionEventAction {

	[System.Serializable]
	public class BoolParameter {
		public string m_parameterName;
		public bool m_parameterValue;
	}
	[SerializeField]
	Animator m_animator;
	[SerializeField]
	BoolParameter[] m_boolParameters;


	public override void PerformAction() {
		foreach (BoolParameter bp in m_boolParameters) {
			m_animator.SetBool(bp.m_parameterName, bp.m_parameterValue);
		}
	}
}
