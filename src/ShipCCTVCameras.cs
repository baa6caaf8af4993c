/*
 * Cycles a set of CCTV camera objects and keeps at most one of them active, acting as an input
 * filter that also watches player input. An idle timer runs while the cameras are Inactive. Once
 * it passes m_inactiveDelay, the view goes to ActiveIdle and moves to the next camera every
 * m_nextCamDelay seconds. Any pointer movement, axis input or button event resets the timers,
 * which sends ActiveIdle back to Inactive on the next Update. Holding left shift requests a manual
 * view that Update keeps only while the request is renewed, and lock requests freeze state
 * changes.
 */
using UnityEngine;

public class ShipCCTVCameras : UIInteractionFilter
{
    /// <summary>
    /// ManuallyActivated lasts only while m_shouldManuallyActivate keeps being set again, because
    /// Update clears that flag on every frame it runs in this state.
    /// </summary>
    private enum State { Inactive, ActiveIdle, ManuallyActivated }
    [SerializeField] private ShipCameraController m_cameraController;
    [SerializeField] private GameObject[] m_cctvCameras;
    [SerializeField] private float m_nextCamDelay;
    [SerializeField] private float m_inactiveDelay;
    [SerializeField] private LayerSettings m_cctvLayerSettings;

    /// <summary>
    /// Copy of the manual flag taken on the last ManuallyActivated frame; it lets left and right
    /// button presses step through cameras only while the manual view is held.
    /// </summary>
    private bool m_wasManuallyActive;
    private bool m_shouldManuallyActivate;
    private float m_nextCamTimer;
    private float m_inactiveTimer;
    private int m_currentCam;
    private State m_currentState;
    /// <summary>
    /// Nesting count: each SetLocked(true) must be matched by a SetLocked(false). While it is above
    /// zero, SetState changes nothing but still refreshes which camera object is shown.
    /// </summary>
    private int m_lockRequests;

    public void SetLocked(bool enabled)
    {
        if (enabled)
        {
            m_lockRequests++;
        }
        else
        {
            m_lockRequests--;
        }
    }

    public void SetManuallyEnabled(bool enabled, int cameraIndex)
    {
        if (m_lockRequests == 0)
        {
            if (enabled)
            {
                if (m_cameraController.GetMode() != ShipCameraController.CameraMode.TaggingMode)
                {
                    // The modulo wraps an index past the end, e.g. index 5 with 4 cameras selects
                    // camera 1.
                    m_currentCam = cameraIndex % m_cctvCameras.Length;
                    SetState(State.ManuallyActivated);
                }
            }
            else
            {
                SetState(State.Inactive);
            }
        }
    }

    public void NextCamera()
    {
        m_currentCam = (m_currentCam + 1) % m_cctvCameras.Length;
        SetCurrentCamera();
    }

    public void PrevCamera()
    {
        // Wraps backwards, e.g. with 4 cameras index 0 goes to 3.
        m_currentCam = m_currentCam - 1 < 0 ? m_cctvCameras.Length - 1 : m_currentCam - 1;
        SetCurrentCamera();
    }

    private void SetState(State s)
    {
        if (m_currentState != s && m_lockRequests == 0)
        {
            // Controls are blocked or unblocked only on the step into or out of Inactive; moving
            // between ActiveIdle and ManuallyActivated leaves the block as it is.
            if (s == State.Inactive)
            {
                JalreFen.Singleton<ContextControl>.Instance.SetBlockControls(false);
            }
            else if (m_currentState == State.Inactive)
            {
                JalreFen.Singleton<ContextControl>.Instance.SetBlockControls(true);
            }
            m_currentState = s;
        }
        // Runs even when the state did not change, so camera switches from NextCamera or a new
        // manual index are applied here.
        SetCurrentCamera();
    }

    private void Update()
    {
        // The tutorial block is checked every frame and overrides every other state.
        if (JalreFen.Singleton<GameFeatureBlockSettings>.Instance.GetTutorialBlockSettingDetails().m_blockCCTV)
        {
            SetState(State.Inactive);
            return;
        }
        if (m_currentState == State.Inactive && m_lockRequests == 0 && Time.timeScale > 0.0f)
        {
            // The clamp caps each frame's contribution, so a hitch adds at most 0.033333335
            // seconds to the timer.
            m_inactiveTimer += Mathf.Clamp(Time.unscaledDeltaTime, 0.0f, 0.033333335f);
            if (m_inactiveTimer > m_inactiveDelay)
            {
                if (m_cameraController.GetMode() != ShipCameraController.CameraMode.TaggingMode)
                    SetState(State.ActiveIdle);
            }
            if (m_shouldManuallyActivate)
            {
                SetState(State.ManuallyActivated);
            }
        }
        else if (m_currentState == State.ActiveIdle)
        {
            // The idle timer does not advance in ActiveIdle, so it can only drop below the delay
            // when an input event resets it to zero.
            if (m_inactiveTimer < m_inactiveDelay)
            {
                SetState(State.Inactive);
            }
            m_nextCamTimer += Mathf.Clamp(Time.unscaledDeltaTime, 0.0f, 0.033333335f);
            if (m_nextCamTimer >= m_nextCamDelay)
            {
                m_nextCamTimer = 0.0f;
                NextCamera();
            }
        }
        else if (m_currentState == State.ManuallyActivated)
        {
            m_nextCamTimer = 0f;
            m_inactiveTimer = 0f;
            // SendButtonEvent reads this to decide whether left and right presses step cameras.
            m_wasManuallyActive = m_shouldManuallyActivate;
            if (!m_shouldManuallyActivate)
            {
                SetState(State.Inactive);
            }
            // Cleared every frame; a held left shift sets it again, otherwise the next frame
            // returns to Inactive.
            m_shouldManuallyActivate = false;
        }
    }

    private void SetCurrentCamera()
    {
        for (int i = 0; i < m_cctvCameras.Length; i++)
        {
            m_cctvCameras[i].SetActive(i == m_currentCam && m_currentState != State.Inactive);
        }
    }

    public override UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
    {
        if (statusEvent.m_delta.magnitude > 0.0f)
        {
            // Any pointer movement counts as activity and restarts both the idle countdown and the
            // auto-advance countdown.
            m_nextCamTimer = 0.0f;
            m_inactiveTimer = 0.0f;
        }
        // Every handler passes the event through, so other UI handlers still receive it.
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
    {
        // Every button event counts as activity, whatever the button or press type.
        m_nextCamTimer = 0f;
        m_inactiveTimer = 0f;
        if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Held && buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.KeyboardLeftShift)
        {
            m_shouldManuallyActivate = true;
        }
        if (m_wasManuallyActive)
        {
            if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown && buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.KeyboardLeftOrA)
            {
                PrevCamera();
            }
            else if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown && buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.KeyboardRightOrD)
            {
                NextCamera();
            }
        }
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    public override UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
    {
        if (axisInput.m_axisValue.magnitude > 0.0f)
        {
            m_nextCamTimer = 0f;
            m_inactiveTimer = 0f;
        }
        return UIInteractionStack.EventResponse.PassEventThrough;
    }
}
