/*
 * Sets every listed GameObject active or inactive according to the single m_setActive flag.
 */
using UnityEngine;

public class MissionEventActionSetHierarchiesActive : MissionEventAction {

	[SerializeField]
	private GameObject[] m_hierarchies;
	[SerializeField]
	private bool m_setActive;

	public override void PerformAction() {
		foreach (GameObject go in m_hierarchies) {
			go.SetActive(m_setActive);
		}
	}
}
