/*
 * Each frame, pushes this physics body toward the ship's floor while the ship's gravity generator
 * is on, or lets it drift with damping while it is off, reading the ship systems through the
 * ContextControl singleton.
 */
using UnityEngine;

public class ApplyShipGravity : MonoBehaviour
{
    [SerializeField] private Rigidbody m_rigidBody;
    private const float c_gravityValue = 9.8f;

    private void Awake()
    {
        if (m_rigidBody == null)
        {
            m_rigidBody = GetComponent<Rigidbody>();
        }

        // Update reads the ContextControl instance without a null check, so the component turns
        // itself off when that instance is missing.
        if (JalreFen.Singleton<ContextControl>.Instance == null)
        {
            enabled = false;
        }
    }

    private void Update()
    {
        if (!m_rigidBody.IsSleeping() && !m_rigidBody.isKinematic)
        {
            if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetGravityGenerator().WasGravityOnLastFrame())
            {
                // A velocity change of 9.8 × deltaTime each frame amounts to 9.8 units per second
                // squared; the next line then removes deltaTime × 5 of the speed, which is 10% at
                // 0.02 s.
                m_rigidBody.AddForce(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().NavMeshDirectionToWorldDirection(Vector3.down) *c_gravityValue*Time.deltaTime, ForceMode.VelocityChange);

                m_rigidBody.velocity -= m_rigidBody.velocity * Mathf.Clamp01(Time.deltaTime * 5f);
            }
            else
            {
                // The drift force is applied as-is every frame, with no deltaTime scaling.
                m_rigidBody.AddForce(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetGravityGenerator().GetGravityDriftForce(), ForceMode.VelocityChange);
                m_rigidBody.velocity -= m_rigidBody.velocity * Mathf.Clamp01(Time.deltaTime * 0.5f);
            }
        }
    }
}
