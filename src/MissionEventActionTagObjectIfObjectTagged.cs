/*
 * Instantly tags m_tagThis, but only if m_ifTagged already reports its tag complete; otherwise
 * does nothing.
 */
using UnityEngine;

public class MissionEventActionTagObjectIfObjectTagged : MissionEventAction
{
	[SerializeField]
	TaggableItem m_ifTagged;
	[SerializeField]
	TaggableItem m_tagThis;

	public override void PerformAction() {
		if ( m_ifTagged.IsTagComplete()) {
			m_tagThis.InstantTag();
		}
	}
}
