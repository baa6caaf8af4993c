/*
 * Spins a transform around its vertical axis in response to horizontal drags. While the area is
 * pressed, each drag adds its movement to a one-frame rotation that Update applies directly. Each
 * drag also builds up a speed that keeps the node turning, with damped inertia, after release.
 */
using JalreFen;
using UnityEngine;

public class RotateCharacterDragArea : UISelectable
{
    [SerializeField]
    Transform m_rotateNode;

    [SerializeField]
    float m_rotateSpeedMultiplier;
    [SerializeField]
    float m_rotateAccelerationContribution;
    [SerializeField]
    float m_rotateDamping;
    [SerializeField]
    float m_maxRotateSpeed;

    float m_currentRotateSpeed;
    float m_lastRotateMovement;

    bool m_isDown;

    Vector3 m_lastScreenPos;

    public override void Drag(InteractionData id)
    {
        if (m_isDown)
        {
            // Uses the change in raycast hit position since the last drag event; only its x part
            // drives rotation.
            Vector3 delta = id.m_worldRaycastHitPosition - m_lastScreenPos;
            // For example, a multiplier of 100 and an x change of 0.05 give 5 degrees, capped to
            // plus or minus the maximum.
            float targetRotate = Mathf.Clamp(m_rotateSpeedMultiplier * delta.x, -m_maxRotateSpeed, m_maxRotateSpeed);
            m_currentRotateSpeed += targetRotate * m_rotateAccelerationContribution;
            m_lastRotateMovement += targetRotate;
            m_lastScreenPos = id.m_worldRaycastHitPosition;
        }
    }

    public override void OffDrag(InteractionData id)
    {
        // Handled exactly like Drag.
        Drag(id);
    }
    
    public override void PressDown(InteractionData id)
    {
        m_lastScreenPos = id.m_worldRaycastHitPosition;
        m_isDown = true;
    }

    public override void PressUp(InteractionData id)
    {
        // Clears any pending drag rotation but keeps the built-up speed, so the node coasts after
        // letting go.
        m_lastRotateMovement = 0.0f;
        m_isDown = false;
    }

    public override void Release()
    {
        m_lastRotateMovement = 0.0f;
        m_isDown = false;
    }

    private void Update()
    {
        // A frame with drag input applies that movement as is; otherwise the node turns by the
        // coasting speed scaled by frame time.
        if(m_lastRotateMovement != 0.0f)
        {
            m_rotateNode.Rotate(new Vector3(0, m_lastRotateMovement, 0));
        }
        else
        {
            m_rotateNode.Rotate(new Vector3(0, m_currentRotateSpeed * Time.deltaTime, 0));
        }

        // Decays speed by damping times frame time, clamped to 1 so it never reverses; a damping
        // of 5 at 0.02 s removes 10% per frame.
        m_currentRotateSpeed -= m_currentRotateSpeed * Mathf.Clamp01(m_rotateDamping * Time.deltaTime);

        // Consumed every frame so the same drag movement is never applied twice.
        m_lastRotateMovement = 0.0f;
    }

    public override bool ExcludeFromDirectionalSearches()
    {
        return true;
    }
}
