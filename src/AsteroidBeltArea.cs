/*
 * Marks a box-shaped region of asteroid belt and exposes its half-size extents and its density to
 * other code; in the editor it draws the region's outline.
 */
using UnityEngine;

public class AsteroidBeltArea : MonoBehaviour
{
	[SerializeField]
	private bool m_spherical;
	[SerializeField]
	private Vector3 m_extents;
	[SerializeField]
	private float m_density;

	private void OnDrawGizmos()
	{
		// The corners are the eight sign combinations of the extents, passed through
		// localToWorldMatrix so the outline follows the object's position, rotation and scale;
		// extents are half-sizes, so the box spans twice them on each axis.
		Vector3 fru = transform.localToWorldMatrix.MultiplyPoint(new Vector3(m_extents.x, m_extents.y, m_extents.z));
		Vector3 flu = transform.localToWorldMatrix.MultiplyPoint(new Vector3(-m_extents.x, m_extents.y, m_extents.z));
		Vector3 frd = transform.localToWorldMatrix.MultiplyPoint(new Vector3(m_extents.x, -m_extents.y, m_extents.z));
		Vector3 rfu = transform.localToWorldMatrix.MultiplyPoint(new Vector3(m_extents.x, m_extents.y, -m_extents.z));
		Vector3 fld = transform.localToWorldMatrix.MultiplyPoint(new Vector3(-m_extents.x, -m_extents.y, m_extents.z));
		Vector3 rrd = transform.localToWorldMatrix.MultiplyPoint(new Vector3(m_extents.x, -m_extents.y, -m_extents.z));
		Vector3 rlu = transform.localToWorldMatrix.MultiplyPoint(new Vector3(-m_extents.x, m_extents.y, -m_extents.z));
		Vector3 bld = transform.localToWorldMatrix.MultiplyPoint(new Vector3(-m_extents.x, -m_extents.y, -m_extents.z));

		// Twelve edges: three from each of two opposite corners, then six that join the remaining
		// corners in a loop.
		Gizmos.DrawLine(fru, frd);
		Gizmos.DrawLine(fru, flu);
		Gizmos.DrawLine(fru, rfu);
		Gizmos.DrawLine(bld, fld);
		Gizmos.DrawLine(bld, rrd);
		Gizmos.DrawLine(bld, rlu);
		Gizmos.DrawLine(frd, rrd);
		Gizmos.DrawLine(rrd, rfu);
		Gizmos.DrawLine(rfu, rlu);
		Gizmos.DrawLine(rlu, flu);
		Gizmos.DrawLine(flu, fld);
		Gizmos.DrawLine(fld, frd);
	}

	public float GetDensity()
	{
		return m_density;
	}

	public Vector3 GetExtents()
	{
		return m_extents;
	}
}
