/*
 * Holds serialized size, connections, a door and triangle points; its Start and Update do nothing.
 */
using UnityEngine;

public class ShipNavigationArea : MonoBehaviour
{
	[SerializeField]
	private float m_zWidth;

	[SerializeField]
	private float m_xHeight;

	[SerializeField]
	private ShipNavigationArea[] m_connectedAreas;

	[SerializeField]
	private ShipOpenableDoor m_doorArea;

	[SerializeField]
	private Vector3[] m_triPoints;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
