/*
 * Turns player 0's Rewired button and axis input into UI events for UIInteractionStack once per
 * frame, with press, held and release phases and a key-repeat rhythm that speeds up. LateUpdate
 * first calls SendControllerHighlightStart on the stack. It then runs SendButtonEventsFor for each
 * button action and UpdateAxisPair for each stick pair. Last, it updates the controller type used
 * for control prompts. The per-button and per-axis dictionaries carry hold time, repeat count and
 * previous stick value from one frame to the next. This lets one shared repeat schedule work for
 * both buttons and sticks.
 */
using System.Collections.Generic;
using Rewired.ControllerExtensions;
using JalreFen;
using UnityEngine;
using static JalreFen.AimingUtils;

public class RewiredEventGenerator : MonoBehaviour
{    
    /// <summary>
    /// The repeat interval is max(initial - repeats * decrease, min). With the defaults, the first
    /// repeat comes after 0.3 s, the second after 0.2 s, and every later one after 0.1 s.
    /// </summary>
    [SerializeField]
    private float                                                       m_repeatTimeInitial = 0.3f;
    [SerializeField]
    private float                                                       m_repeatTimeDecrease = 0.1f;
    [SerializeField]
    private float                                                       m_repeatTimeMin = 0.1f;

    /// <summary>
    /// A stick counts as pushed only when its vector magnitude is above this. At or below it,
    /// UpdateAxisPair resets that axis's repeat state and sends a zero digital value.
    /// </summary>
    [SerializeField]
    private float                                                       m_thresholdForRepeat = 0.6f;

    /// <summary>
    /// Two stick directions count as the same when the dot product of their unit vectors is above
    /// this. Then the hold time keeps building instead of restarting.
    /// </summary>
    [SerializeField]
    private float                                                       m_dotProductForChange = 0.9f;

    /// <summary>
    /// Entries are added on first write. Reads go through TryGetValue, so an axis seen for the
    /// first time reads as zero value, zero hold time and zero repeats.
    /// </summary>
    private Dictionary<UIInteractionStack.StandardAxis, Vector2>        m_axisValuePrevious = new Dictionary<UIInteractionStack.StandardAxis, Vector2>();
    private Dictionary<UIInteractionStack.StandardAxis, float>          m_axisValueHoldTime = new Dictionary<UIInteractionStack.StandardAxis, float>();
    private Dictionary<UIInteractionStack.StandardAxis, int>            m_axisValueNumRepeats = new Dictionary<UIInteractionStack.StandardAxis, int>();

    /// <summary>
    /// Button state keyed by UI button, reset to zero on each press-down and release.
    /// </summary>
    private Dictionary<UIInteractionStack.PressedButton, float>         m_buttonHoldTime = new Dictionary<UIInteractionStack.PressedButton, float>();
    private Dictionary<UIInteractionStack.PressedButton, int>           m_buttonValueNumRepeats = new Dictionary<UIInteractionStack.PressedButton, int>();

    /// <summary>
    /// Sends at most one event per call for the Rewired action id on player 0. It sends PressDown
    /// on the frame the button goes down, Held on the frames it stays down, and Release on the
    /// frame it comes up.
    /// </summary>
    private void SendButtonEventsFor(UIInteractionStack.PressedButton pb, int rewiredIndex)
    {
        if (Rewired.ReInput.players.GetPlayer(0).GetButtonDown(rewiredIndex))
        {
            var eventData = new UIInteractionStack.ButtonInputEvent();
            eventData.m_buttonPressed = pb;
            eventData.m_actionType = UIInteractionStack.ButtonPressType.PressDown;
            // Zeroing here restarts the repeat schedule at the slow initial interval for each new
            // press.
            m_buttonHoldTime[pb] = 0.0f;
            m_buttonValueNumRepeats[pb] = 0;
            eventData.m_repeat = true; // repeat on initial down is useful
            UIInteractionStack.Instance.SendButtonEvent(eventData);
        }
        else if (Rewired.ReInput.players.GetPlayer(0).GetButton(rewiredIndex))
        {
            var eventData = new UIInteractionStack.ButtonInputEvent();
            eventData.m_buttonPressed = pb;
            eventData.m_actionType = UIInteractionStack.ButtonPressType.Held;
            float holdTime = 0.0f;
            m_buttonHoldTime.TryGetValue(pb, out holdTime);
            int numRepeats = 0;
            m_buttonValueNumRepeats.TryGetValue(pb, out numRepeats);
            // For example, after two repeats it is max(0.3 - 2 * 0.1, 0.1) = 0.1 s.
            float requiredTime = Mathf.Max(m_repeatTimeInitial - numRepeats * m_repeatTimeDecrease, m_repeatTimeMin);
            holdTime += Time.deltaTime;
            if (holdTime > requiredTime)
            {
                // Subtracting keeps the leftover time so the rhythm does not drift. At most one
                // repeat is flagged per frame, even when deltaTime covers several intervals.
                holdTime -= requiredTime;
                m_buttonValueNumRepeats[pb] = numRepeats + 1;
                eventData.m_repeat = true;
            }

            m_buttonHoldTime[pb] = holdTime;

            // A Held event goes out every frame. Only frames that cross the interval carry
            // m_repeat.
            UIInteractionStack.Instance.SendButtonEvent(eventData);
        }
        else if (Rewired.ReInput.players.GetPlayer(0).GetButtonUp(rewiredIndex))
        {
            var eventData = new UIInteractionStack.ButtonInputEvent();
            eventData.m_buttonPressed = pb;
            eventData.m_actionType = UIInteractionStack.ButtonPressType.Release;
            m_buttonHoldTime[pb] = 0.0f;
            m_buttonValueNumRepeats[pb] = 0;
            UIInteractionStack.Instance.SendButtonEvent(eventData);
        }
    }

    private Vector2 GetRewiredAxisValue(int xAxis, int yAxis)
    {
        return Rewired.ReInput.players.GetPlayer(0).GetAxis2D(xAxis, yAxis);
    }

    /// <summary>
    /// Builds one axis event from this frame's value and the stored previous value. It keeps hold
    /// time and repeat count the same way buttons do, and also sends a rounded digital direction.
    /// </summary>
    private void UpdateAxisPair(Vector2 value, UIInteractionStack.StandardAxis eventName)
    {
        Vector2 prevValue = Vector2.zero;
        m_axisValuePrevious.TryGetValue(eventName, out prevValue);
        int numRepeats = 0;
        m_axisValueNumRepeats.TryGetValue(eventName, out numRepeats);
        float holdTime = 0.0f;
        m_axisValueHoldTime.TryGetValue(eventName, out holdTime);

        var eventData = new UIInteractionStack.AxisInputEvent();
        eventData.m_axis = eventName;
        eventData.m_axisValue = value;

        // Values at or below the threshold take the reset branch, so a stick resting near center
        // never repeats.
        if (value.magnitude > m_thresholdForRepeat)
        {
            // Normalizing is skipped for a zero vector, so the dot product below just becomes 0.
            Vector2 normV = value.sqrMagnitude == 0.0f ? Vector2.zero : value.normalized;
            Vector2 prevNormV = prevValue.sqrMagnitude == 0.0f ? Vector2.zero : prevValue.normalized;

            // Hold time builds only when the previous frame was also past the threshold in nearly
            // the same direction. A first push from rest has prevValue below the threshold, so it
            // goes to the else branch and repeats at once, like a button's initial down.
            if ((Vector2.Dot(normV, prevNormV) > m_dotProductForChange) && (prevValue.magnitude > m_thresholdForRepeat))
            {
                float requiredTime = Mathf.Max(m_repeatTimeInitial - numRepeats * m_repeatTimeDecrease, m_repeatTimeMin);
                holdTime += Time.deltaTime;

                if (holdTime > requiredTime)
                {
                    holdTime -= requiredTime;
                    eventData.m_axisValueRepeat = true;
                    m_axisValueNumRepeats[eventName] = numRepeats + 1;
                }

                m_axisValueHoldTime[eventName] = holdTime;
            }
            else
            {
                // direction changed: reset repeat state, but signal a repeat
                eventData.m_axisValueRepeat = true;
                m_axisValueHoldTime[eventName] = 0.0f;
                m_axisValueNumRepeats[eventName] = 0;
            }

            // Each component of the unit direction is rounded. For example, (0.8, 0.6) gives (1,
            // 1) and (0.95, 0.31) gives (1, 0).
            var newDigital = new Vector2Int(Mathf.RoundToInt(normV.x), Mathf.RoundToInt(normV.y));
            var prevDigital = new Vector2Int(Mathf.RoundToInt(prevNormV.x), Mathf.RoundToInt(prevNormV.y));
            if (newDigital != prevDigital)
            {
                // Filled only when the rounded direction differs from last frame's, so a listener
                // can step once per direction change.
                eventData.m_axisValueDigitalIfChanged = newDigital;
            }

            eventData.m_axisValueDigital = newDigital;
        }
        else // reset
        {
            eventData.m_axisValueDigital = Vector2Int.zero;
            eventData.m_axisValueDigitalIfChanged = Vector2Int.zero;
            eventData.m_axisValueRepeat = false;
            m_axisValueHoldTime[eventName] = 0.0f;
            m_axisValueNumRepeats[eventName] = 0;
        }

        // The raw value is stored even when below the threshold, which is why coming back from
        // rest counts as a direction change next frame.
        m_axisValuePrevious[eventName] = value;
        UIInteractionStack.Instance.SendAxisEvent(eventData);
    }

    /// <summary>
    /// Running in LateUpdate places all of these events after the frame's Update calls.
    /// </summary>
    void LateUpdate()
    {
        UIInteractionStack stack = UIInteractionStack.Instance;

        stack.SendControllerHighlightStart();

        // button presses
        SendButtonEventsFor(UIInteractionStack.PressedButton.StartButton, 0);
        SendButtonEventsFor(UIInteractionStack.PressedButton.SelectButton, 27);
        SendButtonEventsFor(UIInteractionStack.PressedButton.ConfirmButton, 1);
        SendButtonEventsFor(UIInteractionStack.PressedButton.BackButton, 2);
        SendButtonEventsFor(UIInteractionStack.PressedButton.SideActionButton, 15);
        SendButtonEventsFor(UIInteractionStack.PressedButton.TopActionButton, 16);
        SendButtonEventsFor(UIInteractionStack.PressedButton.LeftBumper, 7);
        SendButtonEventsFor(UIInteractionStack.PressedButton.RightBumper, 8);
        SendButtonEventsFor(UIInteractionStack.PressedButton.LeftTriggerDigital, 17);
        SendButtonEventsFor(UIInteractionStack.PressedButton.RightTriggerDigital, 18);
        SendButtonEventsFor(UIInteractionStack.PressedButton.Keyboard1, 29);
        SendButtonEventsFor(UIInteractionStack.PressedButton.Keyboard2, 30);
        SendButtonEventsFor(UIInteractionStack.PressedButton.Keyboard3, 31);
        SendButtonEventsFor(UIInteractionStack.PressedButton.Keyboard4, 32);
        SendButtonEventsFor(UIInteractionStack.PressedButton.Keyboard5, 33);
        SendButtonEventsFor(UIInteractionStack.PressedButton.Keyboard6, 34);
        SendButtonEventsFor(UIInteractionStack.PressedButton.KeyboardZ, 35);
        SendButtonEventsFor(UIInteractionStack.PressedButton.KeyboardDownOrS, 10);
        SendButtonEventsFor(UIInteractionStack.PressedButton.KeyboardUpOrW, 9);
        SendButtonEventsFor(UIInteractionStack.PressedButton.KeyboardSpace, 19);
        SendButtonEventsFor(UIInteractionStack.PressedButton.KeyboardCtrl, 20);
        SendButtonEventsFor(UIInteractionStack.PressedButton.KeyboardTab, 21);
        SendButtonEventsFor(UIInteractionStack.PressedButton.KeyboardLeftOrA, 22);
        SendButtonEventsFor(UIInteractionStack.PressedButton.KeyboardRightOrD, 23);
        SendButtonEventsFor(UIInteractionStack.PressedButton.KeyboardLeftShift, 24);
        SendButtonEventsFor(UIInteractionStack.PressedButton.KeyboardH, 28);

        // axis values - in stick order
        UpdateAxisPair(GetRewiredAxisValue(3, 4), UIInteractionStack.StandardAxis.LeftStick);
        UpdateAxisPair(GetRewiredAxisValue(11, 12), UIInteractionStack.StandardAxis.RightStick);
        UpdateAxisPair(GetRewiredAxisValue(13, 14), UIInteractionStack.StandardAxis.LeftStickAnalogOnly);
        UpdateAxisPair(GetRewiredAxisValue(5, 6), UIInteractionStack.StandardAxis.LeftStickDigitalOnly);
        SendButtonEventsFor(UIInteractionStack.PressedButton.ClickLeftStick, 25);
        SendButtonEventsFor(UIInteractionStack.PressedButton.ClickRightStick, 26);

        // control prompt UI
        Rewired.Controller lastActiveController = Rewired.ReInput.players.GetPlayer(0).controllers.GetLastActiveController();
        if (lastActiveController != null)
        {
            if (lastActiveController.GetExtension<DualShock4Extension>() != null)
            {
                ControlPromptDisplayHelpers.SetLastControllerType(ControlPromptDisplayHelpers.ControllerMapSpriteType.PS4);
            }
            else
            {
                ControlPromptDisplayHelpers.SetLastControllerType(ControlPromptDisplayHelpers.ControllerMapSpriteType.STEAM);
            }
        }
    }


    private bool                        m_hasLastOrientation;
    private Quaternion                  m_lastOrientation;

    private Vector2 GetGyroAxisValue()
    {
        bool haveValue = false;
        Vector3 eulerToVelocity = Vector2.zero;

        Rewired.Controller lastActiveController = Rewired.ReInput.players.GetPlayer(0).controllers.GetLastActiveController();
        
        if (lastActiveController != null)
        {
            DualShock4Extension ds4Ext = lastActiveController.GetExtension<DualShock4Extension>();

            if (ds4Ext != null)
            {
                if (Time.deltaTime != 0.0f)
                {
                    Quaternion deviceOrientation = ds4Ext.GetOrientation();
                    if (m_hasLastOrientation)
                    {
                        Quaternion deviceDelta = deviceOrientation * Quaternion.Inverse(m_lastOrientation);
                        Vector3 wrappedDeviceDelta = GetWrapped(deviceDelta.eulerAngles);
                        
                        Vector3 right = deviceOrientation * Vector3.right;
                        Vector3 up = deviceOrientation * Vector3.up;
                        float xDelta = Vector3.Dot(wrappedDeviceDelta, right);
                        float yDelta = Vector3.Dot(wrappedDeviceDelta, up);

                        eulerToVelocity = new Vector2(Mathf.Deg2Rad * GetWrappedAngle(xDelta) / Time.deltaTime, Mathf.Deg2Rad * GetWrappedAngle(-yDelta) / Time.deltaTime);
                                            
                    }
                    haveValue = true;
                    m_lastOrientation = deviceOrientation;
                }                
            }
        }

        m_hasLastOrientation = haveValue;
        return eulerToVelocity;
    }
}
