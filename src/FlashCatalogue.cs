/*
 * Holds flash settings assigned in the inspector for damage hits, health states, irradiation,
 * healing, oxygen damage and freezing. Other code reads them through the JalreFen.Singleton base's
 * Instance. Each getter returns its stored field as is, so changing a setting means changing the
 * assigned asset data rather than any code here.
 */
using UnityEngine;

public class FlashCatalogue : JalreFen.Singleton<FlashCatalogue> {

    [SerializeField]
    private FlashManagerFlashSetting m_damageHitFlash;
    /// <summary>
    /// Separate hit flash used in place of m_damageHitFlash, picked by callers for something
    /// already destroyed.
    /// </summary>
    [SerializeField]
    private FlashManagerFlashSetting m_damageHitFlashAlreadyDestroyed;

    [SerializeField]
    private FlashManagerFlashSetting m_lowHealthFlash;
    /// <summary>
    /// Low health flash for systems, returned by GetLowHealthSystem.
    /// </summary>
    [SerializeField]
    private FlashManagerFlashSetting m_lowHealthFlashSystem;
    [SerializeField]
    private FlashManagerFlashSetting m_criticalHealthFlash;
    [SerializeField]
    private FlashManagerFlashSetting m_destroyedFlash;

    /// <summary>
    /// Named a state rather than a flash, and returned by GetIrradiatedState, unlike the
    /// irradiation flash below.
    /// </summary>
    [SerializeField]
    private FlashManagerFlashSetting m_irradiatedState;
    [SerializeField]
    private FlashManagerFlashSetting m_beingIrradiatedFlash;

    [SerializeField]
    private FlashManagerFlashSetting m_healingFlash;
    [SerializeField]
    private FlashManagerFlashSetting m_healCompleteFlash;

    [SerializeField]
    private FlashManagerFlashSetting m_oxygenDamageFlash;

    [SerializeField]
    private FlashManagerFlashSetting m_frozenDeathFlash;

    public FlashManagerFlashSetting GetOxygenDamageFlash()
    {
        return m_oxygenDamageFlash;
    }

    public FlashManagerFlashSetting GetFrozenDeathFlash()
    {
        return m_frozenDeathFlash;
    }

    public FlashManagerFlashSetting GetIrradiatedState()
    {
        return m_irradiatedState;
    }

    public FlashManagerFlashSetting GetHealingFlash()
    {
        return m_healingFlash;
    }

    public FlashManagerFlashSetting GetHealCompleteFlash()
    {
        return m_healCompleteFlash;
    }


    public FlashManagerFlashSetting GetBeingIrradiatedFlash()
    {
        return m_beingIrradiatedFlash;
    }

    public FlashManagerFlashSetting GetDamageHit()
    {
        return m_damageHitFlash;
    }

    public FlashManagerFlashSetting GetDamageHitAlreadyDestroyed()
    {
        return m_damageHitFlashAlreadyDestroyed;
    }

    public FlashManagerFlashSetting GetLowHealthFlash()
    {
        return m_lowHealthFlash;
    }

    /// <summary>
    /// The getter name differs from the field: GetLowHealthCritical returns m_criticalHealthFlash.
    /// </summary>
    public FlashManagerFlashSetting GetLowHealthCritical()
    {
        return m_criticalHealthFlash;
    }

    public FlashManagerFlashSetting GetLowHealthSystem()
    {
        return m_lowHealthFlashSystem;
    }

    public FlashManagerFlashSetting GetDestroyedSetting()
    {
        return m_destroyedFlash;
    }
}
