/*
 * Drives camera-movement audio from this object's own motion. Each frame Update reads the
 * Cinemachine blend state to decide whether the camera is moving and measures this transform's
 * speed. It passes both to SetAudio, which posts start and stop events on a change and feeds a
 * clamped speed parameter. A separate one-shot swoosh event fires when this object's collider
 * enters a SwooshAudioTrigger.
 */
using Cinemachine;
using UnityEngine;
using WingroveAudio;

public class BattleStationCameraSwooshAudio : MonoBehaviour
{
    [SerializeField]
    private CinemachineBrain m_mainCamera;

    [SerializeField]
    private float m_speedDivisorAudioParameter;

	private Vector3 m_lastPosition;
    private bool m_isPlayingSwoosh;

	private void Update()
	{
        bool isMoving = false;
		if (m_mainCamera.ActiveVirtualCamera is CinemachineStateDrivenCamera)
        {
            isMoving = ((CinemachineStateDrivenCamera)m_mainCamera.ActiveVirtualCamera).IsBlending;
        }

		if (m_mainCamera.IsBlending)
        {
			isMoving = true;
        }

        if (isMoving)
        {
            var offset = transform.position - m_lastPosition;
            // Speed is this frame's displacement over frame time, e.g. 0.5 units in 0.02 s gives
            // 25 units/s.
            var velocity = offset.magnitude / Time.deltaTime;
			SetAudio(isMoving, velocity);
        }
        else
        {
            SetAudio(false, 0f);
        }
		m_lastPosition = transform.position;
	}

	private void OnTriggerEnter(Collider other)
	{
		if(other.GetComponent<SwooshAudioTrigger>())
        {
			WingroveRoot.Instance.PostEvent("BATTLESTATION_CAMERA_SWOOSH");
		}
	}

	private void SetAudio(bool isMoving, float velocity)
    {
        // Start and stop are posted only when the moving state changes, so one continuous blend
        // posts a single start.
        if (isMoving != m_isPlayingSwoosh)
        {
			if (isMoving)
			{
				WingroveRoot.Instance.PostEvent("BATTLESTATION_CAMERA_START");
			}
			else
			{
				WingroveRoot.Instance.PostEvent("BATTLESTATION_CAMERA_STOP");
			}
		}
		// A velocity of 25 with a divisor of 50 gives 0.5; any speed at or above the divisor gives
		// 1.
		WingroveRoot.Instance.SetParameterGlobal(AudioNames.GameSFXAudioEvents.GlobalParameters.CacheVal_CameraSpeed(), Mathf.Clamp01(velocity / m_speedDivisorAudioParameter));
        m_isPlayingSwoosh = isMoving;
    }
}
