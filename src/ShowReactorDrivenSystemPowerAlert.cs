/*
 * Shows or hides a spawned overlay each Tick to flag a system that lacks power. The power source
 * is chosen in order: a turret power provider, else a shield recharge setting, else the reactor's
 * functional unit count. A linked system health that is destroyed or unreliable hides the overlay
 * whichever source is used.
 */
using UnityEngine;

public class ShowReactorDrivenSystemPowerAlert : MonoBehaviour, UpdateList.ManualUpdateable
{
    [SerializeField]
    private ReactorDrivenSystem m_reactorDrivenSystem;
    [SerializeField]
    private ShipSystemHealth m_ignoreIfRepairable;
    [SerializeField]
    private GameObject m_powerOverlayPrefab;

    [SerializeField]
    private ShipTurretWeapon m_linkedToTurret;
    [SerializeField]
    private ShipTurretPowerProviderReactor m_powerProvider;
    [SerializeField]
    private ShipShieldRechargeSettingBase m_shieldPowerProvider;

    private float m_repairTime;
    private ShipSystemOverlayWithProgress m_powerOverlay;

    /// <summary>
    /// The overlay is created once at start, hidden, and set to follow this object's transform.
    /// </summary>
    void Start()
    {
        GameObject go = Instantiate(m_powerOverlayPrefab);
        m_powerOverlay = go.GetComponent<ShipSystemOverlayWithProgress>();
        m_powerOverlay.SetEnabled(false);

        TrackUIElementToWorldObject t = go.GetComponent<TrackUIElementToWorldObject>();
        t.SetUp(transform);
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
        bool showOverlay = false;

        if(m_powerProvider != null)
        {
            //is power providing system
            if(m_powerProvider.IsPowered() == false)
            {
                showOverlay = true;
            }

            // A turret whose current weapon is missing or needs no power shows no alert even when
            // its provider is unpowered.
            if(m_linkedToTurret != null)
            {
                if(m_linkedToTurret.GetCurrentWeaponDefinition() == null || !m_linkedToTurret.GetCurrentWeaponDefinition().RequiresPower())
                {
                    showOverlay = false;
                }
            }
        }
        else if(m_shieldPowerProvider != null)
        {
            if(m_shieldPowerProvider.IsPowered() == false)
            {
                showOverlay = true;
            }
        }
        else
        {
            //is reactor driven
            if (m_reactorDrivenSystem.GetCurrentFunctionalPowerUnits() == 0)
            {
                showOverlay = true;

                if (m_ignoreIfRepairable != null)
                {
                    if (m_ignoreIfRepairable.IsDestroyed() || m_ignoreIfRepairable.IsUnreliable())
                    {
                        showOverlay = false;
                    }
                }
            }
        }

        //regardless of power
        if (showOverlay)
        {
            // The repairable check is repeated here so it also covers the turret and shield paths,
            // which do not check it above.
            if (m_ignoreIfRepairable != null)
            {
                if (m_ignoreIfRepairable.IsDestroyed() || m_ignoreIfRepairable.IsUnreliable())
                {
                    showOverlay = false;
                }
            }
        }

        m_powerOverlay.SetEnabled(showOverlay);
    }
}
