/*
 * Applies the one m_setTaggable flag to every listed TaggableItem in turn.
 */
using UnityEngine;

public class MissionEventActionSetTaggable : MissionEventAction {

	[SerializeField]
	private TaggableItem[] m_taggableItems;
	[SerializeField]
	private bool m_setTaggable;

	public override void PerformAction() {
		foreach (TaggableItem tag in m_taggableItems) {
			tag.SetTaggable(m_setTaggable);
		}
	}
}
