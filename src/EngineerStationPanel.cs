/*
 * Drives the engineer station panel: the boost and overdrive skill buttons tied to the ship
 * reactor, a hold-to-confirm self-destruct button, and a reactor efficiency percentage.
 * SetUpInternal binds the skill buttons for the character using the station. Update runs every
 * frame, refreshing whether self-destruct is allowed from the ship's motion state and recomputing
 * efficiency from the reactor's power units.
 */
using JalreFen;
using UnityEngine;

public class EngineerStationPanel : StationPanel
{
    [SerializeField] private LockableSkillRechargeButton m_boostButton = null;
    [SerializeField] private LockableSkillRechargeButton m_overdriveButton = null;

    /// <summary>
    /// Three tiers of the boost skill; the highest tier the character has decides which one the
    /// boost button uses.
    /// </summary>
    [SerializeField] private CrewSkillAbilityBool m_boost = null;
    [SerializeField] private CrewSkillAbilityBool m_boost2 = null;
    [SerializeField] private CrewSkillAbilityBool m_boost3 = null;

    [SerializeField] private CrewSkillAbilityBool m_overdrive = null;

    [SerializeField] private HoldDownProgressButton m_selfDestructButton = null;

    [SerializeField] private TextSetter m_reactorEfficiencyText = null;
    [SerializeField] private ValueToTextColour m_reactorEfficiencyColor = null;

    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_percentValue = new ProcessedLanguageDataHelpers.ProcessedLanguageInt("{0}%", false);

    protected override void SetUpInternal(CharacterAvatar forCharacter, Station forStation)
    {
        ShipReactor reactor = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor();

        // The tiers are checked from highest to lowest, with the base boost as the fallback, and
        // all three share the reactor's single boost timer.
        if (Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_boost3, forCharacter))
        {
            m_boostButton.SetUpForSkill(m_boost3, forCharacter, reactor.GetBoostSkill());
        }
        else if (Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_boost2, forCharacter))
        {
            m_boostButton.SetUpForSkill(m_boost2, forCharacter, reactor.GetBoostSkill());
        }
        else
        {
            m_boostButton.SetUpForSkill(m_boost, forCharacter, reactor.GetBoostSkill());
        }
        
        m_overdriveButton.SetUpForSkill(m_overdrive, forCharacter, reactor.GetOverdriveSkill());

        SetSelfDestructEnabled();
    }

    private void Awake()
    {
        // Holding the button until its charge finishes starts the self-destruct sequence on the
        // station, which must be an EngineerStation.
        m_selfDestructButton.OnChargeFinish += DoSelfDestruct;
    }

    private void DoSelfDestruct()
    {
        ((EngineerStation)GetStation()).InitiateSelfDestructSequence();
    }

    private void SetSelfDestructEnabled()
    {
        // Checked both at setup and every frame, so the button follows the ship's flight state as
        // it changes.
        PlayerShipMotionControl.CurrentShipState state = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState();

        // Self-destruct is disabled while landed, taking off or landing. Every other state,
        // including any value not listed here, enables it.
        switch (state)
        {
            case PlayerShipMotionControl.CurrentShipState.Landed:
            case PlayerShipMotionControl.CurrentShipState.TakingOff:
            case PlayerShipMotionControl.CurrentShipState.Landing:
                m_selfDestructButton.SetInteractionEnabled(false);
                break;

            case PlayerShipMotionControl.CurrentShipState.NormalFlight:
            case PlayerShipMotionControl.CurrentShipState.EvasiveMan:
            case PlayerShipMotionControl.CurrentShipState.Stealth:
            default:
                m_selfDestructButton.SetInteractionEnabled(true);
                break;
        }
    }

    private void Update()
    {
        SetSelfDestructEnabled();

        var powerUnits = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor().GetAllPowerUnits();

        int countActive = 0;
        int countTotal = 0;

        // Active counts every active unit, boost units included, while the total counts only
        // non-boost units, so the figure can pass 100.
        foreach (var u in powerUnits)
        {
            if(u.IsCurrentlyActive())
            {
                countActive++;
            }

            if(!u.IsAdditionalBoostUnit())
            {
                countTotal++;
            }
        }

        // Example: 4 base units all active plus 1 active boost unit gives 5 / 4, shown as 125%;
        // with 3 of 4 base units active and no boost it shows 75%.
        int percentageForm = Mathf.RoundToInt(((float)countActive / (float)countTotal) * 100f);
        m_percentValue.SetValue(percentageForm);
        m_reactorEfficiencyText.SetText(m_percentValue.GetProcessed());

        m_reactorEfficiencyColor.SetColor(percentageForm);
    }
}
