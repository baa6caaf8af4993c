/*
 * Keeps a virtual camera's Perlin noise in step with the camera-shake setting: Start applies it as
 * full or zero amplitude gain, and Update polls the setting each frame.
 */
using Cinemachine;
using UnityEngine;

public class CinemachineToggleNoiseEnabled : MonoBehaviour
{
	[SerializeField]
	private CinemachineVirtualCamera m_camera;

	private bool m_noiseOn;

	private CinemachineBasicMultiChannelPerlin m_noise;

	private void Start()
	{
		m_noiseOn=JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().AllowCameraShake();
		m_noise=m_camera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
		m_noise.m_AmplitudeGain=(JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().AllowCameraShake()?1f:0f);
	}

	private void Update()
	{
		bool allowShake=JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().AllowCameraShake();
		// The gain is written only when the setting differs from the last value applied.
		if(m_noiseOn!=allowShake)
		{
			m_noise.m_AmplitudeGain=(allowShake?1f:0f);
			m_noiseOn=allowShake;
		}
	}
}
