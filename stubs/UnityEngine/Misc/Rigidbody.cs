// Stand-in for the Unity engine's Rigidbody: keeps velocity and settings; forces change the velocity at once.
// Nothing moves the body by itself, as no physics simulation runs.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private Vector3 m_velocity;
        private Vector3 m_angularVelocity;
        private bool m_sleeping;

        public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; m_sleeping = false; } }

        public Vector3 angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; m_sleeping = false; } }

        public bool isKinematic { get; set; }

        public float mass { get; set; } = 1f;

        // The velocity change one physics step of this force would make.
        private Vector3 VelocityChange(Vector3 force, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: return force / m * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / m;
                default: return force;
            }
        }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            velocity = m_velocity + VelocityChange(force, mode);
        }

        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic) return;
            angularVelocity = m_angularVelocity + VelocityChange(torque, mode);
        }

        public void MovePosition(Vector3 position) { transform.position = position; }

        public void Sleep() { m_sleeping = true; }

        public void WakeUp() { m_sleeping = false; }

        public bool IsSleeping() { return m_sleeping; }
    }
}
