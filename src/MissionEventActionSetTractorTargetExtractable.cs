/*
 * Sets the configured tractor beam deposit's extractable state to m_setExtractable when the action
 * runs.
 */
using UnityEngine;

public class MissionEventActionSetTractorTargetExtractable : MissionEventAction
{
	[SerializeField]
	private TractorBeamDeposit m_tractorDepositTarget;
	[SerializeField]
	private bool m_setExtractable;

	public override void PerformAction() {
		m_tractorDepositTarget.SetExtractable(m_setExtractable);
	}
}
