/*
 * Turns a carryable item into a fire extinguisher. Picking it up makes the carrier fire resistant
 * and records them; dropping undoes that and stops firing. SetFiring toggles particle emission and
 * start or stop sounds, and while firing, Tick, run through UpdateList while the component is
 * enabled, finds fires around the carrier and reduces those inside a forward cone or very close
 * by. OnDrawGizmos draws that cone from the nozzle in the editor.
 */
using UnityEngine;

using WingroveAudio;

public class FireExtinguisher : MonoBehaviour, UpdateList.ManualUpdateable {
    [SerializeField]
    private CarryableItem m_carryable;

    [SerializeField]
    private ParticleSystem m_particleSystem;
    private ParticleSystem.EmissionModule m_particleSystemEmission;

    [SerializeField]
    private Transform m_nozzlePosition;
    [SerializeField]
    private float m_extinguishRange = 1.75f;
    [SerializeField]
    private float m_coneAngleDeg;

    [SerializeField]
    private float m_fireExtinguishTime = 1.5f; // 1.5s to fully extinguish a main fire.

    [SerializeField]
    private float m_extinguishAtCharacterBaseRadius = 0.2f;

    [SerializeField]
    private float m_kickStrength = 0.5f;

    [SerializeField]
    private ShipUpgradeSpawnedBySystem m_spawnedBySystem;

    [SerializeField]
    private WingroveAudioVoice m_audioVoice;

    [SerializeField, AudioEventName]
    private string m_audioEventStart;

    [SerializeField, AudioEventName]
    private string m_audioEventStop;

    private CharacterAvatar m_character;

    private bool m_isFiring;

    /// <summary>
    /// Returns the extinguish time in seconds, not a rate.
    /// </summary>
    public float GetPower()
    {
        return m_fireExtinguishTime;
    }

    public float GetConeAngle()
    {
        return m_coneAngleDeg;
    }

    public float GetRange()
    {
        return m_extinguishRange;
    }

    public float GetKickStrength()
    {
        return m_kickStrength;
    }

    void Start()
    {
        // Emission is cached once and disabled, so the extinguisher starts with no spray.
        m_particleSystemEmission = m_particleSystem.emission;

        m_isFiring = false;
        m_particleSystemEmission.enabled = false;

        m_carryable.OnPickUp += OnPickUp;
        m_carryable.OnDrop += OnDrop;

        // Inside a mission, particles simulate in the ship systems' space so the spray moves with
        // the ship.
        if (m_spawnedBySystem.GetSpawnedBySystem().IsSpawnedInMission())
        {
            ParticleSystem.MainModule main = m_particleSystem.main;
            main.simulationSpace = ParticleSystemSimulationSpace.Custom;
            main.customSimulationSpace = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform;
        }
    }

    private void OnPickUp(CharacterAvatar ca)
    {
        ca.GetFireController().SetFireResistant(true);
        m_character = ca;
    }

    private void OnDrop(CharacterAvatar ca)
    {
        ca.GetFireController().SetFireResistant(false);
        // Firing is stopped before m_character is cleared, because Tick reads m_character while
        // firing.
        SetFiring(false);
        m_character = null;
    }

    public void SetFiring(bool isFiring)
    {
        // Sounds are posted only on a change, so repeated calls with the same value are silent.
        if (isFiring != m_isFiring)
        {
            m_isFiring = isFiring;
            m_particleSystemEmission.enabled = isFiring;

            WingroveRoot.Instance.PostEventGO(isFiring ? m_audioEventStart : m_audioEventStop, m_audioVoice.GetAudioVoiceTarget());
        }
    }

    void OnEnable()
    {
        UpdateList.RegisterUpdate(this);
    }

    void OnDisable()
    {
        UpdateList.DeregisterUpdate(this);
    }

    public void Tick()
    {
        if (m_isFiring)
        {
            // The search sphere is centred on the carrier, not the nozzle, with radius
            // m_extinguishRange.
            Collider[] fires = Physics.OverlapSphere(m_character.transform.position, m_extinguishRange);

            foreach(var coll in fires) {
                IFire fire = coll.GetComponent<IFire>();

                if (fire != null)
                {
                    float dist = Vector3.Distance(fire.transform.position, m_character.transform.position);

                    // Both directions are flattened in the ship's local space so the cone test
                    // ignores height.
                    var characterFwd = m_character.GetPositionConverter().GetShipLocalFowardDirection();
                    characterFwd.y = 0;

                    var characterToFireLocal = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldDirectionToNavMeshLocalDirection(fire.transform.position - m_character.transform.position);
                    characterToFireLocal.y = 0;

                    // A fire counts when it lies within m_coneAngleDeg of the carrier's facing, or
                    // within m_extinguishAtCharacterBaseRadius of them at any angle.
                    if (Vector3.Angle(characterFwd, characterToFireLocal) < m_coneAngleDeg || dist <= m_extinguishAtCharacterBaseRadius)
                    {
                        // The per-frame amount is deltaTime over m_fireExtinguishTime: at 1.5 s
                        // and 60 frames per second that is about 0.011 per frame, 0.667 per
                        // second. A true result adds one to the carrier's fires-extinguished stat.
                        if (fire.PartExtinguish(1.0f / m_fireExtinguishTime * Time.deltaTime))
                        {
                            m_character.GetCrewMemberData().GetStats().GetFiresExtinguished().Increment();
                        }
                    }
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        if (m_nozzlePosition != null)
        {
            // Rim radius is range times the tangent of the cone angle, so the angle is measured
            // from the axis: 1.75 at 30 degrees gives about 1.01.
            float m_nozzleRadius = m_extinguishRange * Mathf.Tan(m_coneAngleDeg * Mathf.Deg2Rad);

            Vector3 end = m_nozzlePosition.position + m_nozzlePosition.forward * m_extinguishRange;

            int numSegments = 8;

            // Draws eight lines from the nozzle to the rim and eight rim edges between
            // neighbouring points.
            for (int i = 0; i < numSegments; i++)
            {
                float segment1 = ((float)i) / ((float)numSegments) * 2f * Mathf.PI;
                Vector3 shift1 = m_nozzleRadius * (Mathf.Sin(segment1) * m_nozzlePosition.right + Mathf.Cos(segment1) * m_nozzlePosition.up).normalized;

                Gizmos.DrawLine(m_nozzlePosition.position, end + shift1);

                float segment2 = ((float)(i + 1 % numSegments)) / ((float)numSegments) * 2f * Mathf.PI;
                Vector3 shift2 = m_nozzleRadius * (Mathf.Sin(segment2) * m_nozzlePosition.right + Mathf.Cos(segment2) * m_nozzlePosition.up).normalized;

                Gizmos.DrawLine(end + shift1, end + shift2);
            }
        }
    }
}
