/*
 * When the bomb is released from the tractor beam outside the ship, it checks two things: the
 * current area must be m_targetArea, and m_readyToArm must have been set through
 * SetReadyForArming. If both hold, the FlyToTarget coroutine runs. It fires OnBombReleased, stops
 * grabbing, and shows the arming visuals and a countdown alert for m_chargeTime seconds. It then
 * switches to the armed visuals and lerps toward the area's Phasmidia over m_travelTime, then
 * destroys that target. In any other area, or when not ready, only the wrong-area hierarchy is
 * shown.
 */
using System.Collections;
using UnityEngine;

public class AntimatterBomb : MonoBehaviour
{
    [SerializeField]
    private TractorBeamGrabbableObject m_grabbable;

    [SerializeField]
    private GameObject m_unarmedHierarchy;

    [SerializeField]
    private GameObject m_armingHierarchy;

    [SerializeField]
    private GameObject m_wrongAreaHierarchy;

    [SerializeField]
    private ParticleSystem m_armingParticles;
    /// <summary>
    /// Cached in Start from m_armingParticles; setting enabled on this module toggles emission on
    /// that particle system.
    /// </summary>
    ParticleSystem.EmissionModule m_particleEmission;

    [SerializeField]
    private GameObject m_armedHierarchy;

    [SerializeField]
    private GameObject m_blip;
    
    [SerializeField]
    private float m_chargeTime;

    [SerializeField]
    private float m_travelTime;

    [SerializeField]
    private AreaData m_targetArea;

    /// <summary>
    /// Created once in Start and registered only for the charge phase; FlyToTarget writes its timer
    /// and progress every frame.
    /// </summary>
    private EventAlertController.ActiveEventAlert m_armingAlert;

    public System.Action OnBombReleased;

    private bool m_isArmed = false;
    /// <summary>
    /// Written only through SetReadyForArming; OnRelease needs it true to start arming.
    /// </summary>
    private bool m_readyToArm = false;

    public bool IsArmed() => m_isArmed;

    public void SetReadyForArming(bool ready) => m_readyToArm = ready;

    private void Start()
    {
        m_grabbable.OnTractorBeamRelease += OnRelease;

        m_armingAlert = new EventAlertController.ActiveEventAlert(LanguageCatalogue.Instance.GetNamedText("ui_alert_antimatter_bomb_arming_countdown").GetProcessed(), EventAlertDisplay.BackgroundType.Red, true);

        m_unarmedHierarchy.SetActive(true);
        m_armingHierarchy.SetActive(false);
        m_armedHierarchy.SetActive(false);
        m_particleEmission = m_armingParticles.emission;
        m_particleEmission.enabled = false;
    }

    /// <summary>
    /// A release while on board the ship does nothing. The wrong-area hierarchy is switched on here
    /// but never switched off.
    /// </summary>
    private void OnRelease(bool onBoardShip)
    {
        if (!onBoardShip)
        {
            if(AreaManager.Instance.GetCurrentAreaInformation().GetAreaData() == m_targetArea && m_readyToArm)
            {
                StartCoroutine(FlyToTarget());
            }
            else
            {
                m_wrongAreaHierarchy.SetActive(true);
            }
        }
    }

    IEnumerator FlyToTarget()
    {
        if(OnBombReleased != null)
        {
            OnBombReleased.Invoke();
        }

        // Grabbing is turned off before arming begins, so the bomb is no longer a tractor target
        // while it charges and flies.
        m_grabbable.SetGrabbable(false, false);

        m_armingHierarchy.SetActive(true);
        m_particleEmission.enabled = true;
        EventAlertController.Instance.RegisterActiveAlert(m_armingAlert);

        float t = 0;
        // Time is added after the yield, so the first update comes one frame in. With m_chargeTime
        // 10, at t = 4 the timer reads 6 and progress 0.4. On the last frame t can pass
        // m_chargeTime, leaving a slightly negative timer and progress just over 1.
        while(t < m_chargeTime)
        {
            yield return null;
            t += Time.deltaTime;
            m_armingAlert.m_timer = m_chargeTime - t;
            m_armingAlert.m_progress = t / m_chargeTime;
        }
        
        EventAlertController.Instance.RemoveActiveAlert(m_armingAlert);

        m_isArmed = true;
        GameObjectExtensions.SetLayerRecursively(gameObject, LayerMask.NameToLayer("Skybox"));

        m_unarmedHierarchy.SetActive(false);
        m_armingHierarchy.SetActive(false);
        m_armedHierarchy.SetActive(true);
        m_particleEmission.enabled = false;

        t = 0;
        var initialPosition = transform.position;
        // The Phasmidia is looked up once, but GetBombTargetPosition is read every frame, so a
        // moving target is followed. With m_travelTime 5, at t = 2.5 the bomb is halfway from
        // initialPosition to the current target. Lerp clamps its factor, so overshooting on the
        // last frame lands exactly on the target.
        var phasmidia = AreaManager.Instance.GetCurrentAreaInformation().GetMainEnvironmentalObject().GetComponent<Phasmidia>();
        while (t < m_travelTime)
        {
            yield return null;
            t += Time.deltaTime;
            transform.position = Vector3.Lerp(initialPosition, phasmidia.GetBombTargetPosition(), (t / m_travelTime));
        }

        phasmidia.DoDestroy();

        m_blip.SetActive(false);

        AchievementSystem.Instance.AwardAchievement(AchievementSystem.Instance.GetAchievement("BomberCrew"));
    }

    private void OnDisable()
    {
        // Runs whether or not arming ever started, so a countdown interrupted by disabling does
        // not leave the alert registered.
        EventAlertController.Instance.RemoveActiveAlert(m_armingAlert);
    }
}
