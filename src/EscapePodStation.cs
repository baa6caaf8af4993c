/*
 * Drives a crewed escape pod through countdown, ejection, free flight and tractor-beam retrieval.
 * EjectPod moves Normal to PreppingLaunch, Update counts down and calls DoLaunch for Launching,
 * OnEjectComplete frees the pod into Launched, and a tractor-beam release sets Retrieved or
 * returns to Launched. Each step drives the inner hatch, speech and audio, and leaving or
 * interacting with the station is allowed only in the states that permit it.
 */
using UnityEngine;

public class EscapePodStation : Station
{
    public enum State
    {
        Normal,
        PreppingLaunch,
        Launching,
        Launched,
        Retrieved
    }

    [SerializeField]
    private Animator m_animator;

    /// <summary>
    /// Seconds from EjectPod to launch, copied into m_timeToLaunch on each ejection.
    /// </summary>
    [SerializeField]
    private float m_countdownTime;

    [SerializeField]
    private Rigidbody m_podRigidbody;

    [SerializeField]
    private TractorBeamGrabbableObject m_podTractorBeamable;

    [SerializeField]
    private float m_pushAwayVelocity;

    /// <summary>
    /// Fraction of linear and angular velocity removed per second while the pod drifts.
    /// </summary>
    [SerializeField]
    private float m_velocityDamp;

    [SerializeField]
    private Transform m_attachTransform;

    [SerializeField]
    private WingroveAudio.WingroveAudioVoice m_audioVoice;

    [SerializeField]
    private ShipUpgradeSpawnedBySystem m_spawnedBySystem;

    [SerializeField]
    private bool m_isRetrievedInMission;

    /// <summary>
    /// Set once by SetUnretrievable; nothing here clears it.
    /// </summary>
    private bool m_unretrievable;

    private float m_timeToLaunch;
    private State m_currentState = State.Normal;

    public State GetState()
    {
        return m_currentState;
    }

    /// <summary>
    /// Counts down only in PreppingLaunch, then stays at or below zero once launched.
    /// </summary>
    public float GetTimeRemaining()
    {
        return m_timeToLaunch;
    }

    public override bool CanLeaveStation()
    {
        // The occupant cannot leave while the pod is launching or drifting.
        return m_currentState == State.Normal || m_currentState == State.PreppingLaunch || m_currentState == State.Retrieved;
    }

    public void EjectPod()
    {
        if (m_currentState == State.Normal)
        {
            m_timeToLaunch = m_countdownTime;
            m_currentState = State.PreppingLaunch;

            // The inner hatch is found among the children of the system that spawned this pod.
            m_spawnedBySystem.GetSpawnedBySystem().GetComponentInChildren<EscapePodHatch>().StartLaunch();

            JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.EscapePodStart, GetOccupiedBy());
            WingroveAudio.WingroveRoot.Instance.PostEventGO("ESCAPEPOD_CHARGE_START", m_audioVoice.GetAudioVoiceTarget());

        }
    }

    public void CancelEjection()
    {
        if (m_currentState == State.PreppingLaunch)
        {
            m_currentState = State.Normal;
            m_spawnedBySystem.GetSpawnedBySystem().GetComponentInChildren<EscapePodHatch>().CancelLaunch();
            JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.EscapePodCancel, GetOccupiedBy());
            WingroveAudio.WingroveRoot.Instance.PostEventGO("ESCAPEPOD_CHARGE_STOP", m_audioVoice.GetAudioVoiceTarget());
        }
    }

    private void DoLaunch()
    {
        // Update cancels ejection before calling this when the station is empty, returning to
        // Normal, so this branch only runs with an occupant.
        if (m_currentState == State.PreppingLaunch)
        {
            m_currentState = State.Launching;
            m_animator.SetTrigger("DoEject");
            GetOccupiedBy().GetMovementController().SetEscapePod(m_attachTransform);
            WingroveAudio.WingroveRoot.Instance.PostEventGO("ESCAPEPOD_LAUNCH", m_audioVoice.GetAudioVoiceTarget());
        }
    }

    public AreaData GetCurrentArea()
    {
        return m_podTractorBeamable.GetCurrentArea();
    }

    public bool IsUnretrievable()
    {
        return m_unretrievable;
    }

    public void SetUnretrievable()
    {
        m_unretrievable = true;
    }
    private void OnEjectComplete()
    {
        m_currentState = State.Launched;
         // Reparenting under the current spawning hierarchy detaches the pod from the ship, and
         // adding the ship's velocity makes it leave at ship speed plus the push along its own up;
         // e.g. ship velocity (0, 0, 20) and push 5 along (0, 1, 0) gives (0, 5, 20).
         m_podRigidbody.transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(true);
        m_podRigidbody.isKinematic = false;
        m_podRigidbody.velocity = (m_podRigidbody.transform.up * m_pushAwayVelocity) + JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetVelocity();
        m_podTractorBeamable.SetGrabbable(true, false);
        m_podTractorBeamable.SetCurrentAreaData(JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData());
    }

    private void Start()
    {
        m_podTractorBeamable.OnTractorBeamRelease += OnTractorBeamRelease;
        // A pod marked retrieved-in-mission starts closed and already Launched, skipping
        // registration and the countdown states.
        if (!m_isRetrievedInMission)
        {
            if(m_spawnedBySystem.GetSpawnedBySystem().IsSpawnedInMission())
            {
                JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().RegisterEscapePod(this);
            }
            m_animator.SetBool("IsOpen", true);
        }
        else
        {
            m_animator.SetBool("IsOpen", false);
             m_currentState = State.Launched;
        }
        // The pod door opens while a character climbs in or out and closes once they are seated.
        OnStartEnterStation += () =>
        {
            m_animator.SetBool("IsOpen", true);
           
        };
        OnFinishEnterStation += () =>
        {
            m_animator.SetBool("IsOpen", false);
           
        };
        OnStartExitStation += () =>
        {
            m_animator.SetBool("IsOpen", true);
           
        };
    }

    private void Update()
    {
        if (m_currentState == State.Launched && !m_isRetrievedInMission)
        {
            // Damping is proportional per second; e.g. damp 0.5 and a 0.02 s frame remove 1% of
            // the velocity that frame.
            m_podRigidbody.velocity -= m_podRigidbody.velocity * m_velocityDamp * Time.deltaTime;
            m_podRigidbody.angularVelocity -= m_podRigidbody.angularVelocity * m_velocityDamp * Time.deltaTime;
        }
        if (m_currentState == State.PreppingLaunch)
        {
            // Leaving the seat, a hyperspace jump or an area that blocks call-in skills aborts the
            // countdown; the timer keeps falling this frame, but DoLaunch ignores it outside
            // PreppingLaunch.
            if(GetOccupiedBy() == null || JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Jumping || JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData().BlocksCallInSkills())
            {
                CancelEjection();
            }
            m_timeToLaunch -= Time.deltaTime;
            if (m_timeToLaunch <= 0.0f)
            {
                DoLaunch();
            }
        }
    }

    private void OnTractorBeamRelease(bool isInShip)
    {
        if (isInShip)
        {
            m_currentState = State.Retrieved;
            if (!m_isRetrievedInMission)
            {
                m_podRigidbody.isKinematic = true;
            }
            // The occupant is moved under the ship keeping its world position, aligned to the
            // ship's rotation, then made to leave the station.
            GetOccupiedBy().transform.SetParent(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform, true);
            GetOccupiedBy().transform.rotation = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.rotation;
            GetOccupiedBy().GetInMissionController().LeaveStation(this, false, false);
        }
        else
        {
            m_currentState = State.Launched;
            if (!m_isRetrievedInMission)
            {
                m_podRigidbody.isKinematic = false;
            }
            // A pod released outside the ship can only be grabbed again while someone is in it.
            m_podTractorBeamable.SetGrabbable(GetOccupiedBy() != null, false);
        }
    }
    public override InteractiveItem.InteractionOption GetInteraction(CharacterAvatar forCharacter)
    {
        // Only an idle pod offers the base station interaction; every other state returns null.
        if (m_currentState == State.Normal)
        {
            return base.GetInteraction(forCharacter);
        }
        return null; 
    }

    public Transform GetEscapePodTransform()
    {
        return m_podRigidbody.transform;
    }
}
