/*
 * Navigation object whose use queues a take-off motion instruction driven by the assigned
 * animation rig.
 */
using UnityEngine;

public class TakeoffNavigationObject : NavigationObject
{
	[SerializeField] private PlayerShipTrackingAnimation m_takeOffAnimRig;

	public override void StartNavigateUsing(ShipSystems sns)
	{
		sns.GetMotionController().AddInstruction(new PlayerShipMotionInstructionTakeOff(sns, m_takeOffAnimRig), true);
	}
}
