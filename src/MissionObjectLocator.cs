/*
 * Stores the area an object is in, set from outside; each set can detach the object to the scene
 * root, and editor gizmos draw a 15-unit sphere.
 */
using UnityEngine;

public class MissionObjectLocator : MonoBehaviour
{
	private void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(base.transform.position, 15f);
	}

	public void SetCurrentAreaData(AreaData ad)
	{
		this.m_currentAreaData = ad;
		if (this.m_reparentOnSet)
		{
			base.transform.parent = null;
		}
	}

	public AreaData GetCurrentAreaData()
	{
		return this.m_currentAreaData;
	}

	[SerializeField]
	private bool m_reparentOnSet;

	private AreaData m_currentAreaData;
}
