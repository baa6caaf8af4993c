/*
 * Plays randomised steam and smoke effects, with sounds, while a monitored ship system is
 * destroyed. Update polls the system. While inactive, a destroyed system triggers
 * SetAnimationStart, which arms a 0.5 second countdown. While active, each time the countdown runs
 * out it ends a running steam burst or, unless the system was repaired recently, randomly starts a
 * steam burst or plays a smoke burst. It stops once the system is no longer destroyed. The burst
 * methods toggle particle emission and post audio events through WingroveRoot on the voice's
 * target, and they are public, so they can also be called from outside.
 */
using UnityEngine;
using WingroveAudio;

public class SystemBrokenAnimationHooks : MonoBehaviour
{
    [SerializeField]
    private Transform m_steamBurstTransform = null;
    [SerializeField]
    private float m_minSteamBurstHeight = 0f;
    [SerializeField]
    private float m_maxSteamBurstHeight = 0f;
    [SerializeField]
    private float m_minSteamBurstAngle = 0f;
    [SerializeField]
    private float m_maxSteamBurstAngle = 0f;
    [SerializeField]
    private ParticleSystem m_steamBurstParticleSystem = null;
    [SerializeField]
    private ParticleSystem m_smokeBurstParticleSystem = null;
    [SerializeField]
    [AudioEventName]
    private string m_smokeBurstAudioName = null;
    [SerializeField]
    [AudioEventName]
    private string m_steamBurstStart = null;
    [SerializeField]
    [AudioEventName]
    private string m_steamBurstEnd = null;
    [SerializeField]
    private WingroveAudioVoice m_audioVoice = null;
    [SerializeField]
    private ShipSystemHealth m_systemToMonitor = null;
    [SerializeField]
    private Animation m_rattleAnimation = null;
    [SerializeField]
    private AnimationClip m_rattleAnimationClip = null;
    [SerializeField]
    private Transform m_shudderTransform = null;

    private float m_countdownTimer = 0f;
    private bool m_steamIsBursting = false;
    private bool m_isActive = false;

    public void DoSmokeBurst()
    {
        m_smokeBurstParticleSystem.Play();
        WingroveRoot.Instance.PostEventGO(m_smokeBurstAudioName, m_audioVoice.GetAudioVoiceTarget());
        m_rattleAnimation.Play(m_rattleAnimationClip.name);
    }

    public void StartSteamBurst()
    {
        // Each burst gets a random height and yaw within the serialized ranges, so repeated bursts
        // come from varied spots.
        m_steamBurstTransform.localPosition = new Vector3(0f, Random.Range(m_minSteamBurstHeight, m_maxSteamBurstHeight), 0f);
        m_steamBurstTransform.localRotation = Quaternion.Euler(0f, Random.Range(m_minSteamBurstAngle, m_maxSteamBurstAngle), 0f);
        var emission = m_steamBurstParticleSystem.emission;
        emission.enabled = true;
        m_steamIsBursting = true;

        WingroveRoot.Instance.PostEventGO(m_steamBurstStart, m_audioVoice.GetAudioVoiceTarget());
    }

    public void EndSteamBurst()
    {
        var emission = m_steamBurstParticleSystem.emission;
        emission.enabled = false;
        m_steamIsBursting = false;

        WingroveRoot.Instance.PostEventGO(m_steamBurstEnd, m_audioVoice.GetAudioVoiceTarget());
    }

    public void SetAnimationStart()
    {
        m_countdownTimer = 0.5f;
        m_isActive = true;
    }

    /// <summary>
    /// A running steam burst is ended first so its emission and end sound are not left on after
    /// stopping.
    /// </summary>
    public void SetAnimationStop()
    {
        if (m_steamIsBursting)
            EndSteamBurst();
        m_isActive = false;
    }

    private void Update()
    {
        if (m_isActive)
        {
            m_countdownTimer -= Time.deltaTime;
            if (m_countdownTimer < 0f)
            {
                if (m_steamIsBursting)
                {
                    EndSteamBurst();
                    // After steam ends there is a 0.25 to 1.5 second pause before the next effect.
                    m_countdownTimer = Random.Range(0.25f, 1.5f);
                }
                else
                {
                    // While the system counts as recently repaired nothing starts and the
                    // countdown stays below zero, so the choice is retried on every frame until
                    // that changes.
                    if (!m_systemToMonitor.WasRepairedRecently())
                    {
                        // About 60% of choices start steam; the rest play a smoke burst followed
                        // by a longer 2.5 to 3 second gap.
                        if (Random.Range(0f, 1f) < 0.6f)
                        {
                            StartSteamBurst();
                            m_countdownTimer = Random.Range(0.25f, 1.25f);
                        }
                        else
                        {
                            DoSmokeBurst();
                            m_countdownTimer = Random.Range(2.5f, 3f);
                        }
                    }
                }
            }

            // This check runs on every active frame, not only when the countdown expires, so a
            // repair stops the effects at once.
            if (!m_systemToMonitor.IsDestroyed())
                SetAnimationStop();
        }
        else
        {
            if (m_systemToMonitor.IsDestroyed())
                SetAnimationStart();
        }
    }
}
