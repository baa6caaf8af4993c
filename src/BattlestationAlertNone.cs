/*
 * An alert source that always reports no alert.
 */
using UnityEngine;


public class BattlestationAlertNone : BattlestationAlertDisplay
{
	public override AlertType GetAlertType()
	{
		return AlertType.None;
	}
}
