/*
 * Tracks how close a character is to burning and whether it is on fire, driven by a per-frame Tick
 * from UpdateList while the component is enabled. TakeFireDamage only records contact and the
 * strongest intensity for the frame. Tick turns that into a rising ignition level, damage reports
 * through OnTakeFireDamage, extinguishing in low oxygen, breaches or with resistance, and a
 * charring value on CharacterGraphics. m_onFireAmount is the shared level that PartExtinguish
 * lowers and Tick reads to decide when DoExtinguishImmediate ends the fire.
 */
using JalreFen;
using UnityEngine;

public class CharacterFireController : IFire, UpdateList.ManualUpdateable
{
    [SerializeField] private CharacterAvatar m_character;
    [SerializeField] private FireEffectController m_fireFX;

    [SerializeField] private Transform m_fireNode;
    [SerializeField] private Transform m_firePositionTrack;

    [SerializeField] private float m_fireDamagePerSecond = 5;

    [SerializeField] private float m_oxygenExtinguishLevel = 0.75f;
    [SerializeField] private float m_timeUntilIgniteCharacter = 5;
    [SerializeField] private float m_timeToSelfExtinguish = 15;
    [SerializeField] private float m_timeToFullyCharred = 5;
    [SerializeField] private float m_timeToClearCharring = 3;

    [SerializeField] private float m_igniteThreshold = 0.8f;

    [SerializeField] private float m_fireDamagePerSecondNotOnFirePerFireIntensity = 3;
    /// <summary>
    /// Starts at float.MaxValue so a character that never touched fire reads as very long ago;
    /// adding frame time leaves it at that value.
    /// </summary>
    private float m_timeSinceTouchedFire = float.MaxValue;
    private float m_timeSinceOnBoardAttack = float.MaxValue;

    public System.Action<float> OnTakeFireDamage;

    private bool m_isOnFire = false;
    private bool m_burntThisFrame = false;
    private float m_burnWithIntensity = 0;
    private bool m_isExtinguishing = false;
    private bool m_isFireResistant = false;

    /// <summary>
    /// Ignition level kept between 0 and 1 by Tick; crossing m_igniteThreshold starts the fire, and
    /// reaching 0 or below ends it.
    /// </summary>
    private float m_onFireAmount = 0;

    /// <summary>
    /// Only records contact; several calls in one frame keep the highest intensity. Ignored outside
    /// the Normal health state and while the current station is an escape pod.
    /// </summary>
    public void TakeFireDamage(float intensity)
    {
        bool being_beamed_out_of_room = m_character.GetInMissionController().GetCurrentStation() != null && m_character.GetInMissionController().GetCurrentStation().GetStationType() == ShipStations.StationType.EscapePod;

        if(m_character.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Normal && being_beamed_out_of_room == false) // Cant take fire damage in escape pods
        {
            m_burntThisFrame = true;
            m_burnWithIntensity = Mathf.Max(m_burnWithIntensity, intensity);
            m_timeSinceTouchedFire = 0;
        }
    }

    public void SetFireResistant(bool fireResistant)
    {
        m_isFireResistant = fireResistant;
    }

    public bool GetBeingExtinguished()
    {
        return m_isExtinguishing;
    }
    
    public void SetBeingExtinguished(bool standStill)
    {
        m_isExtinguishing = standStill;
    }

    public float GetTimeSinceLastTouchedFire()
    {
        return m_timeSinceTouchedFire;
    }

    public float GetTimeSinceOnBoardAttack()
    {
        return m_timeSinceOnBoardAttack;
    }

    override public bool IsOnFire()
    {
        return m_isOnFire;
    }

    /// <summary>
    /// Lowers the level and clears this frame's contact so it cannot raise the level again in this
    /// Tick. Returns true only once the level is below zero, while Tick ends the fire at zero or
    /// below.
    /// </summary>
    override public bool PartExtinguish(float extinguishAmount)
    {
        if (m_onFireAmount > 0)
        {
            m_onFireAmount -= extinguishAmount;
            m_burntThisFrame = false;
        }

        return m_onFireAmount < 0.0f;
    }

    /// <summary>
    /// Every way Tick puts out a fire comes through here, including oxygen loss, breach, resistance
    /// and burning out, so each one increments both extinguish stats. Does nothing when not on
    /// fire.
    /// </summary>
    override public void DoExtinguishImmediate()
    {
        if (m_isOnFire)
        {
            m_isOnFire = false;
            m_onFireAmount = 0;
            m_fireFX.SetState(FireEffectController.State.Extinguished);

            Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetStats().GetCrewExtinguished().Increment();
            Singleton<AchievementSystem>.Instance.GetUserStat("FiresExtinguished").ModifyValue(1);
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

    /// <summary>
    /// Every rate here is scaled by Time.deltaTime, so this must run once per frame.
    /// </summary>
    public void Tick()
    {
        if (m_character.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Normal)
        {
            if (m_burntThisFrame)
            {
                m_burntThisFrame = false;

                if (m_isFireResistant == false)
                {
                    float oldOnFireAmount = m_onFireAmount;
                    // Rises at m_igniteThreshold / m_timeUntilIgniteCharacter per second times
                    // intensity: with 0.8, 5 and intensity 1 that is 0.16 per second, so steady
                    // contact ignites after 5 s.
                    m_onFireAmount = Mathf.Clamp01(m_onFireAmount + (m_igniteThreshold / m_timeUntilIgniteCharacter) * Time.deltaTime * m_burnWithIntensity);

                    if (oldOnFireAmount < m_igniteThreshold && m_onFireAmount >= m_igniteThreshold)
                    {
                        m_isOnFire = true;

                        m_fireFX.gameObject.SetActive(true);
                        m_fireFX.SetState(FireEffectController.State.Burning);
                    }
                }
                // Contact without flames deals 3 per second per unit of intensity by default, so
                // 1.5 over one second at intensity 0.5.
                if (m_isOnFire == false && OnTakeFireDamage != null)
                {
                    OnTakeFireDamage.Invoke(m_fireDamagePerSecondNotOnFirePerFireIntensity * Time.deltaTime * m_burnWithIntensity);
                }

                // Reset so the next frame's maximum starts from zero.
                m_burnWithIntensity = 0;
            }
            else
            {
                m_timeSinceTouchedFire += Time.deltaTime;
            }

            // While burning, the character takes m_fireDamagePerSecond, 5 per second by default,
            // and the contact damage above is skipped.
            if (OnTakeFireDamage != null)
            {
                if (m_isOnFire || m_burntThisFrame)
                {
                    OnTakeFireDamage.Invoke(m_fireDamagePerSecond * Time.deltaTime);
                }
            }

            if (m_isOnFire)
            {
                ShipRoomArea currentArea = m_character.GetMovementController().GetRoomArea();
                if (currentArea != null)
                {
                    if (currentArea.GetAtmosphere().GetRoomOxygenNormalised() < m_oxygenExtinguishLevel ||
                        currentArea.GetAtmosphere().IsBreached())// extinguish due to depressurising
                    {
                        m_onFireAmount = 0;

                        if (currentArea.GetAtmosphere().IsBreached())
                        {
                            Singleton<AchievementSystem>.Instance.GetUserStat("FiresExtinguishedViaDecompression").ModifyValue(1);
                        }
                    }
                }

                if (m_isFireResistant)
                {
                    m_onFireAmount = 0;
                }
                
                // Without further contact the level falls by 1/15 per second by default, so from
                // 0.8 the fire burns out after 12 s; contact in the same frames keeps adding to
                // it.
                m_onFireAmount = Mathf.Clamp01(m_onFireAmount - (1.0f / m_timeToSelfExtinguish) * Time.deltaTime);
                
                m_character.GetAnimation().SetOnFire();
            }
            
            // The level starts at 0, so this runs every Tick while not burning;
            // DoExtinguishImmediate then returns at once.
            if (m_onFireAmount <= 0)
            {
                DoExtinguishImmediate();
            }
        }
        else
        {
            // Any health state other than Normal puts the fire out at once.
            DoExtinguishImmediate();
        }

        // Runs whatever the health state, so the fire node keeps following its target.
        m_fireNode.position = m_firePositionTrack.position;

        //properly burnt!
        CharacterGraphics graphics = m_character.GetCharacterGraphics();

        float newCharAmount = graphics.GetCharredAmount();

        // With default times, charring reaches full after 5 s of burning and clears fully in 3 s
        // otherwise, always kept between 0 and 1.
        if (m_isOnFire)
        {
            newCharAmount = Mathf.Clamp01(newCharAmount + (1.0f / m_timeToFullyCharred) * Time.deltaTime);
        }
        else
        {
            newCharAmount = Mathf.Clamp01(newCharAmount - (1.0f / m_timeToClearCharring) * Time.deltaTime);
        }

        graphics.SetCharredAmount(newCharAmount);
    }
}
