/*
 * Asset holding placement and display settings for an environmental body: a map position, a
 * minimum and maximum distance from centre, a minimum scale, a world-map view distance and a
 * distance before movement. Apart from the position, every value is set in the inspector and
 * exposed through getters.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Area Environmental Body")]
public class AreaEnvironmentalBody : ScriptableObject {
		[SerializeField]
		private Vector2 m_position;
		[SerializeField]
		private float m_minDistFromCentre;
		[SerializeField]
		private float m_maxDistFromCentre;
		[SerializeField]
		private float m_minScale;
		[SerializeField]
		private float m_maxViewDistanceWorldMap;
		[SerializeField]
		private float m_distanceBeforeMovement;
	
		/// <summary>
		/// Only the position can be changed at runtime; the other settings come from the asset.
		/// </summary>
		public void SetMapPosition (Vector2 pos)
		{
				m_position = pos;
		}
	
		public Vector2 GetPosition ()
		{
				return m_position;
		}
	
		public float GetMinDist ()
		{
				return m_minDistFromCentre;
		}
	
		public float GetMaxDist ()
		{
				return m_maxDistFromCentre;
		}
		
		public float GetViewDistance() {
			return m_maxViewDistanceWorldMap;
		}
		
		public float GetMinScale() {
			return m_minScale;
		}
		
		public float GetDistanceBeforeMovement() {
			return m_distanceBeforeMovement;
		}
}
