/*
 * Orbits a Cinemachine virtual camera without input: every enable resets its horizontal orbit axis
 * to a start value, and Update then advances it steadily.
 */
using Cinemachine;
using UnityEngine;

public class AutoOrbitCamera : MonoBehaviour
{
	[SerializeField]
	private CinemachineVirtualCamera m_virtualCamera;

	private CinemachineOrbitalTransposer m_orbitalTransposer;

	[SerializeField]
	private float m_startOrbitValue;

	[SerializeField]
	private float m_orbitSpeed=10f;

	private void OnEnable()
	{
		m_orbitalTransposer=m_virtualCamera.GetCinemachineComponent<CinemachineOrbitalTransposer>();
		m_orbitalTransposer.m_XAxis.Value=m_startOrbitValue;
	}

	private void Update()
	{
		// Scaled by frame time, so the default 10 adds 10 per second whatever the frame rate.
		m_orbitalTransposer.m_XAxis.Value+=Time.deltaTime*m_orbitSpeed;
	}
}
