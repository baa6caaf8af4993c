/*
 * Holds one lighting look as asset data: four color gradients, a pulse length with its shaping
 * curve, a priority and a controller color.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Ship Configuration/Room Lighting Configuration")]
public class ShipRoomLightingConfiguration : ScriptableObject
{
	public Gradient emissive;

	public Gradient characterRim;

	public Gradient highlights;

	public Gradient shadow;

	public float pulseRate;

	public AnimationCurve m_curve;

	public int m_priority;

	public Color m_controllerColor;
}
