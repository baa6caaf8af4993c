/*
 * Drives the defence station panel: purge buttons that each map to one of the purge system's room
 * configs, skill buttons for stealth, replenish, EMP, overdrive and backup power, and a shield
 * effectiveness readout. Start wires the button handlers and calls Update once, so the panel is
 * correct before the first frame. Update then runs every frame, reading the purge state from the
 * ship systems to choose which hierarchy is shown and how the room sprites are coloured.
 * SetUpInternal binds the skill buttons to the character using the station, taking timers from the
 * DefenseStation and, for EMP, from the ship reactor.
 */
using System.Collections.Generic;
using JalreFen;
using UnityEngine;

public class DefenceStationPanel : StationPanel
{
    /// <summary>
    /// Pairs a button with an index into the purge system's config list and the sprites that stand
    /// for the rooms it purges.
    /// </summary>
    [System.Serializable]
    class ButtonSetup
    {
        [SerializeField] public StandardButton m_button = null;
        [SerializeField] public int m_configIndex = 0;
        [SerializeField] public tk2dSprite[] m_sprites = null;
    }

    [SerializeField] private ButtonSetup[] m_buttons = null;

    /// <summary>
    /// Every room sprite, reset to the default colour each frame while the purge system is Ready.
    /// </summary>
    [SerializeField] public tk2dSprite[] m_allSprites = null;
    [SerializeField] private Color m_defaultColor;
    [SerializeField] private Color m_purgePreviewColor;

    [SerializeField] private ReusableGradient m_prePurgeGradient = null;
    [SerializeField] private Color m_purgingColor;
    
    [SerializeField] private GameObject m_purgeReadyHierachy = null;
    [SerializeField] private GameObject m_prePurgeCountdownHierarchy = null;
    [SerializeField] private GameObject m_purgeInProgressHierarchy = null;
    [SerializeField] private GameObject m_cargoBayBlockedHierarchy = null;

    [SerializeField] private TextSetter m_prePurgeCountdownText = null;
    [SerializeField] private StandardButton m_cancelPurgeButton = null;

    [SerializeField] private LockableSkillRechargeButton m_stealthButton = null;
    [SerializeField] private CrewSkillAbilityBool m_stealthSkill = null;

    [SerializeField] private LockableSkillRechargeButton m_replenishButton = null;
    [SerializeField] private CrewSkillAbilityBool m_replenishSkill = null;

    [SerializeField] private LockableSkillRechargeButton m_empButton = null;
    [SerializeField] private CrewSkillAbilityBool m_empSkill = null;

    [SerializeField] private LockableSkillRechargeButton m_overdriveButton = null;
    [SerializeField] private CrewSkillAbilityBool m_overdriveSkill = null;

    [SerializeField] private LockableSkillRechargeButton m_backupPowerButton = null;
    [SerializeField] private CrewSkillAbilityBool m_backupPowerSkill = null;

    [SerializeField] private TextSetter m_shieldEffectivenessText = null;
    [SerializeField, NamedText] private string m_shieldEffectivenessFormat;
    [SerializeField] private ValueToTextColour m_shieldEffectivenessColor = null;

    void Start()
    {
        foreach (ButtonSetup bs in m_buttons)
        {
            // Clicking tints this button's sprites and starts a purge with the config at
            // m_configIndex, which must be a valid index into GetPurgeConfigs.
            bs.m_button.OnClick += () =>
            {
                foreach (tk2dSprite sprite in bs.m_sprites)
                {
                    sprite.color = m_purgePreviewColor;
                }

                ShipPurgeAtmosphereSystem purgeSystem = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetPurgeSystem();

                List<ShipPurgeAtmosphereSystem.PurgeAtmosphereConfig> purgeConfigs = purgeSystem.GetPurgeConfigs();

                purgeSystem.PurgeRooms(purgeConfigs[bs.m_configIndex]);
            };

            // Drag and hover only tint the sprites; while the state is Ready, Update resets all of
            // m_allSprites to the default colour every frame.
            bs.m_button.OnDrag += () =>
            {
                foreach (tk2dSprite sprite in bs.m_sprites)
                {
                    sprite.color = m_purgePreviewColor;
                }
            };

            bs.m_button.OnHover += () =>
            {
                foreach (tk2dSprite sprite in bs.m_sprites)
                {
                    sprite.color = m_purgePreviewColor;
                }
            };
        }

        m_cancelPurgeButton.OnClick += () =>
        {
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetPurgeSystem().CancelPurge();
        };

        // One Update pass here sets the hierarchies and colours before the first frame is drawn.
        Update();
    }

    private ProcessedLanguageDataHelpers.ProcessedLanguageFloat m_cachedCountdownValue = new ProcessedLanguageDataHelpers.ProcessedLanguageFloat(1);
    /// <summary>
    /// Shows the shield figure as a whole-number percentage.
    /// </summary>
    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_shieldEffectiveness = new ProcessedLanguageDataHelpers.ProcessedLanguageInt("{0}%", false);

    protected override void SetUpInternal(CharacterAvatar forCharacter, Station forStation)
    {
        // The cast requires the station passed in to be a DefenseStation.
        DefenseStation station = (DefenseStation)forStation;

        m_stealthButton.SetUpForSkill(m_stealthSkill, forCharacter, station.GetStealthSkillTimer());
        m_replenishButton.SetUpForSkill(m_replenishSkill, forCharacter, station.GetReplenishSkillTimer());
        m_backupPowerButton.SetUpForSkill(m_backupPowerSkill, forCharacter, station.GetBackupPowerSkillTimer());
        m_overdriveButton.SetUpForSkill(m_overdriveSkill, forCharacter, station.GetOverdriveSkillTimer());

        ShipReactor shipReactor = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor();

        // The EMP button takes its timer from the ship reactor rather than from the station.
        m_empButton.SetUpForSkill(m_empSkill, forCharacter, shipReactor.GetEMPSkill());
    }
    
    void Update()
    {
        ShipPurgeAtmosphereSystem purgeSystem = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetPurgeSystem();

        ShipPurgeAtmosphereSystem.PurgeState state = purgeSystem.GetState();
        // The cargo bay dock alignment must be available; in the Ready state this decides between
        // the ready hierarchy and the blocked one.
        bool hasHull = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking().IsAlignmentAvailable(ShipAlignmentSlotBooking.ShipAlignmentHintType.CargoBayDock, false);

        m_purgeReadyHierachy.SetActive(hasHull && state == ShipPurgeAtmosphereSystem.PurgeState.Ready);
        m_prePurgeCountdownHierarchy.SetActive(state == ShipPurgeAtmosphereSystem.PurgeState.CountingDown);
        m_purgeInProgressHierarchy.SetActive(state == ShipPurgeAtmosphereSystem.PurgeState.Purging);
        m_cargoBayBlockedHierarchy.SetActive(!hasHull && state == ShipPurgeAtmosphereSystem.PurgeState.Ready);

        // While powered, the figure is 100 plus the rounded normalised recharge rate times 100,
        // e.g. 0.35 gives 135; unpowered shows 0. The text colour uses the same number.
        float shieldPower = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShieldRecharger().GetRechargeRateNormalised();

        if (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShieldRecharger().IsPowered())
        {
            int uiValue = 100 + Mathf.RoundToInt(shieldPower * 100);
            m_shieldEffectiveness.SetValue(uiValue);

            m_shieldEffectivenessColor.SetColor(uiValue);
        }
        else
        {
            m_shieldEffectiveness.SetValue(0);
            m_shieldEffectivenessColor.SetColor(0);
        }

        // While the overdrive skill runs, a language string replaces the percentage.
        if(((DefenseStation)GetStation()).GetOverdriveSkillTimer().GetCurrentState() == SystemTimedSkill.SkillState.Running)
        {
            m_shieldEffectivenessText.SetTextFromLanguageString("station_panel_defense_shield_overdrive");
        }
        else
        {
            m_shieldEffectivenessText.SetText(m_shieldEffectiveness.GetProcessed());
        }

        switch (state)
        {
            case ShipPurgeAtmosphereSystem.PurgeState.Ready:

                foreach (ButtonSetup bs in m_buttons)
                {
                    // In Ready, purge buttons are clickable only when the purge system reports
                    // CanPurge.
                    bs.m_button.SetInteractionEnabled(purgeSystem.CanPurge());
                }

                foreach(tk2dSprite sprite in m_allSprites)
                {
                    sprite.color = m_defaultColor;
                }

                break;

            case ShipPurgeAtmosphereSystem.PurgeState.CountingDown:

                float purgeCountdown = purgeSystem.GetPurgeCurrentCountdown();
                float purgeCountdownMax = purgeSystem.GetPurgeActivateDelay();

                foreach (ButtonSetup bs in m_buttons)
                {
                    if (bs.m_configIndex == purgeSystem.GetCurrentPurgeConfigIndex())
                    {
                        foreach (tk2dSprite sprite in bs.m_sprites)
                        {
                            // The chosen config's sprites cycle through the gradient eight times
                            // over the countdown. Example: delay 8, countdown 5.5 gives elapsed
                            // 2.5, cycle length 1, 2.5 % 1 = 0.5, so the gradient is sampled at
                            // 0.5.
                            sprite.color = m_prePurgeGradient.GetGradient().Evaluate(((purgeCountdownMax - purgeCountdown) % (purgeCountdownMax / 8.0f)) / (purgeCountdownMax / 8.0f));
                        }
                    }
                }

                m_cachedCountdownValue.SetValue(purgeCountdown);
                m_prePurgeCountdownText.SetText(m_cachedCountdownValue.GetProcessed());

                break;

            // While Purging, only the active config's sprites get the purging colour; the others
            // keep whatever colour they last had.
            case ShipPurgeAtmosphereSystem.PurgeState.Purging:

                foreach (ButtonSetup bs in m_buttons)
                {
                    if (bs.m_configIndex == purgeSystem.GetCurrentPurgeConfigIndex())
                    {
                        foreach (tk2dSprite sprite in bs.m_sprites)
                        {
                            sprite.color = m_purgingColor;
                        }
                    }
                }

                break;
        }
    }
}
