/*
 * Whenever the component is enabled, sets the camera's field of view to m_fovLargeUi, or to
 * m_fovSmallUi when the saved system settings select small UI.
 */
using JalreFen;
using UnityEngine;

public class SetCameraFovForUiSize : MonoBehaviour
{
	[SerializeField]
	private Camera m_camera;
	[SerializeField]
	private float m_fovLargeUi = 50f;
	[SerializeField]
	private float m_fovSmallUi = 62f;

	private void OnEnable()
	{
		if (!Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetSmallUI())
		{
			this.m_camera.fieldOfView = this.m_fovLargeUi;
			return;
		}
		this.m_camera.fieldOfView = this.m_fovSmallUi;
	}
}
