using JalreFen;
using UnityEngine;

/// <summary>
/// Shows the ship camera's zoom level while the player is zooming. Each call to OnCameraFocus
/// keeps the display up for m_displayDuration more seconds; marker i is lit while the current
/// camera's zoom level index is i. m_displayHierarchy should be a child, so this keeps updating
/// while it is hidden.
/// </summary>
public class CameraZoomDisplay : Singleton<CameraZoomDisplay>
{
	[SerializeField]
	private ShipCameraController m_cameraController;

	[SerializeField]
	private GameObject m_displayHierarchy;

	[SerializeField]
	private GameObject[] m_zoomLevelMarkers;

	[SerializeField]
	private float m_displayDuration = 1f;

	private float m_displayTimeLeft;

	private void Awake()
	{
		m_displayHierarchy.SetActive(false);
	}

	public void OnCameraFocus()
	{
		m_displayTimeLeft = m_displayDuration;
		m_displayHierarchy.SetActive(true);
		RefreshMarkers();
	}

	private void Update()
	{
		if (m_displayTimeLeft > 0f)
		{
			m_displayTimeLeft -= Time.deltaTime;
			// Refreshed every shown frame, since the zoom level changes while the display is up.
			RefreshMarkers();
			if (m_displayTimeLeft <= 0f)
			{
				m_displayHierarchy.SetActive(false);
			}
		}
	}

	private void RefreshMarkers()
	{
		// Cameras outside the zoom chain have level -1 and light no marker.
		ShipCamera currentCamera = m_cameraController.GetCurrentCamera();
		int zoomLevel = (currentCamera != null) ? currentCamera.GetZoomLevelIndex() : -1;
		for (int i = 0; i < m_zoomLevelMarkers.Length; ++i)
		{
			m_zoomLevelMarkers[i].SetActive(i == zoomLevel);
		}
	}
}
