/*
 * A singleton that runs the player's fast-forward toggle and hold-slowdown toggle by adding and
 * removing TimeModifier objects on GameSpeedTimeManager. Button presses only set request flags.
 * Update decides each frame whether each mode is really active and registers or unregisters the
 * modifier, with an audio event, only when that changes. Slowdown drains a 0 to 1 bar in unscaled
 * time and recharges it when not slowed, and the bar drives the progress sprites and the ready and
 * recharging indicators. Fast forward is dropped whenever any check in CanFastForward fails.
 */
using UnityEngine;

public class GameSpeedControls : JalreFen.Singleton<GameSpeedControls>
{
    [SerializeField] private tk2dSlicedSprite[] m_progressSprites;
    /// <summary>
    /// Both rates are bar units per unscaled second. For example, a use rate of 0.5 empties a full
    /// bar in 2 real seconds.
    /// </summary>
    [SerializeField] private float m_slowUseRate;
    [SerializeField] private float m_slowRechargeRate;
    
    [SerializeField]
    private UIInteractionFilterButtonHoldEvent[] m_fastForwardButton;
    [SerializeField]
    private UIInteractionFilterButtonHoldEvent[] m_holdSlowButton;

    [SerializeField]
    private SetActiveWrapper m_ffReadyHierarchy;
    [SerializeField]
    private SetActiveWrapper m_ffActiveHierarchy;
    [SerializeField]
    private SetActiveWrapper m_ffDisabledHierarchy;

    [SerializeField]
    private SetActiveWrapper m_sdReadyHierarchy;
    [SerializeField]
    private SetActiveWrapper m_sdActiveHierarchy;
    [SerializeField]
    private SetActiveWrapper m_sdRechargingHierarchy;
    [SerializeField]
    private SetActiveWrapper m_ScreenEdgeFlashFastForwardActiveHierarchy;
    [SerializeField]
    private SetActiveWrapper m_ScreenEdgeFlashSlowTimeActiveHierarchy;
    [SerializeField]
    private SetActiveWrapper m_rootHierarchy;
    /// <summary>
    /// Set through SetSpeedControlsBlocked. While true, both CanFastForward and CanSlowDown return
    /// false, so Update turns off any active mode on the next frame.
    /// </summary>
    private bool m_areBlocked = false;

    /// <summary>
    /// This is the player's toggled request, not the applied state; m_fastForwardActive records
    /// whether the modifier is currently registered.
    /// </summary>
    private bool m_isFastForwardPressed = false;
    private bool m_fastForwardActive = false;
    /// <summary>
    /// The same instance is passed to both AddTimeModifier and RemoveTimeModifier.
    /// </summary>
    private GameSpeedTimeManager.TimeModifier m_fastForwardTimeModifier = new GameSpeedTimeManager.TimeModifier(3f, false);

    private bool m_isSlowdownHeld = false;
    private bool m_isSlowed = false;
    /// <summary>
    /// The bar starts empty, so slowdown cannot start until it recharges above 0.125.
    /// </summary>
    private float m_slowdownTimeBarAmount = 0;
    private GameSpeedTimeManager.TimeModifier m_manualSlowdownTimeModifier = new GameSpeedTimeManager.TimeModifier(0.25f, false);
    private Vector3 m_progressSpriteScale = new Vector3(1, 1, 1);

    public void SetSpeedControlsBlocked(bool areBlocked)
    {
        if (m_areBlocked != areBlocked)
        {
            m_areBlocked = areBlocked;
        }
    }

    private void Awake()
    {
        // Initial view: the ready indicators for both modes are shown and all active, disabled and
        // recharging views are hidden.
        m_ffReadyHierarchy.Init(true);
        m_ffActiveHierarchy.Init(false);
        m_ffDisabledHierarchy.Init(false);
        m_sdReadyHierarchy.Init(true);
        m_sdActiveHierarchy.Init(false);
        m_ScreenEdgeFlashFastForwardActiveHierarchy.Init(false);
        m_ScreenEdgeFlashSlowTimeActiveHierarchy.Init(false);
        m_sdRechargingHierarchy.Init(false);

        foreach (var button in m_fastForwardButton)
        {
            // Only OnPress is subscribed, so each of these buttons works as a toggle rather than a
            // hold.
            button.OnPress += FastForwardPressed;
        }
        foreach (var button in m_holdSlowButton)
        {
            button.OnPress += SlowHeld;
        }
    }

    private void SlowHeld()
    {
        // Pressing while slowdown is held releases it, and pressing while slowdown is unavailable
        // also leaves it off. Engaging it clears the fast-forward request, so the two modes do not
        // run together.
        if (!m_isSlowdownHeld && 
            CanSlowDown())
        {
            m_isSlowdownHeld = true;
            m_isFastForwardPressed = false;
        }
        else
        {
            m_isSlowdownHeld = false;
        }
    }

    private void SlowReleased()
    {
    }

    private void FastForwardPressed()
    {
        // The request flips on every press. It cancels slowdown only when fast forward can
        // actually start. If it cannot, Update clears the request on the next frame.
        m_isFastForwardPressed = !m_isFastForwardPressed;

        if (m_isFastForwardPressed && CanFastForward())
        {
            m_isSlowdownHeld = false;
        }
    }

    bool CanSlowDown()
    {
        ShipSystems shipSystems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
        if (m_areBlocked)
        {
            return false;
        }
        
        if (shipSystems.GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Jumping)
        {
            return false;
        }

        return true;
    }

    private void OnDestroy()
    {
        if (m_isSlowed)
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent("GAME_SLOWDOWN_END");
        }
    }

    public bool CanFastForward()
    {
        ShipSystems shipSystems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
        if (m_areBlocked)
        {
            return false;
        }
        if (shipSystems.GetFireManager().GetFireCount() > 0)
        {
            return false;
        }
        
        if (shipSystems.GetShipReactor().GetHealthStatus().GetCurrentState() != ShipSystemHealthReactor.CurrentState.Normal)
        {
            return false;
        }

        if (JalreFen.Singleton<ContextControl>.Instance.IsInMovementMode())
        {
            return false;
        }
        if (shipSystems.GetOxygenSystem().IsDestroyed())
        {
            return false;
        }
        if (JalreFen.Singleton<OnBoardTargetManager>.Instance.GetTargetsFor(OnBoardTarget.TargetTeam.EnemyTeam).Count > 0)
        {
            return false;
        }
        // The earlier checks each veto fast forward. Past them, it is allowed only in normal
        // flight with hyperspace off and no enemy targets in TargetManager.
        if (shipSystems.GetMotionController().GetCurrentState() == PlayerShipMotionControl.CurrentShipState.NormalFlight &&
            shipSystems.GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Off &&
            JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam).Count == 0)
        {
            return true;
        }

        return false;
    }

    public bool IsFastForwarding()
    {
        return m_fastForwardActive;
    }

    void Update()
    {
        bool fastForwardActive = m_isFastForwardPressed && CanFastForward();

        // The request is dropped as soon as fast forward becomes unavailable, so it does not
        // resume by itself when the condition clears, and the player must press again.
        if (!CanFastForward())
        {
            m_isFastForwardPressed = false;
        }

        if (fastForwardActive != m_fastForwardActive)
        {
            m_fastForwardActive = fastForwardActive;

            if (m_fastForwardActive)
            {
                JalreFen.Singleton<GameSpeedTimeManager>.Instance.AddTimeModifier(m_fastForwardTimeModifier);
                WingroveAudio.WingroveRoot.Instance.PostEvent("GAME_SPEEDUP");
            }
            else
            {
                JalreFen.Singleton<GameSpeedTimeManager>.Instance.RemoveTimeModifier(m_fastForwardTimeModifier);
                WingroveAudio.WingroveRoot.Instance.PostEvent("GAME_SPEEDUP_END");
            }
        }

        // Starting needs a bar above 0.125, but once slowed it continues until the bar reaches 0.
        // For example, pressing at 0.1 while not slowed gives false, and the held flag is cleared
        // below, so the press is discarded rather than waiting for recharge.
        bool slowDownActive = CanSlowDown() && ((m_isSlowdownHeld && m_slowdownTimeBarAmount > 0.125f) || 
            (m_isSlowdownHeld && m_isSlowed && m_slowdownTimeBarAmount > 0.0f));

        if (m_isSlowdownHeld && !slowDownActive)
        {
            m_isSlowdownHeld = false;
        }

        if (slowDownActive != m_isSlowed)
        {
            m_isSlowed = slowDownActive;

            if (!m_isSlowed)
            {
                JalreFen.Singleton<GameSpeedTimeManager>.Instance.RemoveTimeModifier(m_manualSlowdownTimeModifier);
                WingroveAudio.WingroveRoot.Instance.PostEvent("GAME_SLOWDOWN_END");
            }
            else
            {
                JalreFen.Singleton<GameSpeedTimeManager>.Instance.AddTimeModifier(m_manualSlowdownTimeModifier);
                WingroveAudio.WingroveRoot.Instance.PostEvent("GAME_SLOWDOWN");
            }
        }

        // The bar is frozen while the game is paused at time scale 0.
        if (Time.timeScale != 0)
        {
            // The bar changes only when there is no other influencer or the other influencer's
            // m_timeScaleTarget is greater than the slowdown's. Otherwise it neither drains nor
            // recharges.
            var other = JalreFen.Singleton<GameSpeedTimeManager>.Instance.GetOtherInfluencer(m_manualSlowdownTimeModifier);
            bool otherInfluencerIsSlower = false;
            if (other == null)
            {
                otherInfluencerIsSlower = true;
            }
            else if (other.m_timeScaleTarget > m_manualSlowdownTimeModifier.m_timeScaleTarget)
            {
                otherInfluencerIsSlower = true;
            }
            if (otherInfluencerIsSlower)
            {
                if (m_isSlowed)
                {
                    // Unscaled time keeps the drain independent of the slowdown itself. Clamp01
                    // stops the bar below 0, which then ends slowdown on the next Update.
                    m_slowdownTimeBarAmount -= (Time.unscaledDeltaTime * m_slowUseRate);
                    m_slowdownTimeBarAmount = Mathf.Clamp01(m_slowdownTimeBarAmount);
                }
                else
                {
                    m_slowdownTimeBarAmount += (Time.unscaledDeltaTime * m_slowRechargeRate);
                    m_slowdownTimeBarAmount = Mathf.Clamp01(m_slowdownTimeBarAmount);
                }
            }
        }

        m_ffActiveHierarchy.SetActiveFast(m_fastForwardActive);
        // When fast forward is not active, exactly one of ready or disabled is shown, depending on
        // CanFastForward.
        m_ffReadyHierarchy.SetActiveFast(CanFastForward() && !m_fastForwardActive);
        m_ffDisabledHierarchy.SetActiveFast(!CanFastForward() && !m_fastForwardActive);
        m_sdActiveHierarchy.SetActiveFast(m_isSlowed);
        m_ScreenEdgeFlashFastForwardActiveHierarchy.SetActiveFast(m_fastForwardActive);
        // The edge flash follows the manager's overall time scale, strictly between 0 and 1. Any
        // slowing influencer triggers it, not only this one, and a pause does not.
        m_ScreenEdgeFlashSlowTimeActiveHierarchy.SetActiveFast(JalreFen.Singleton<GameSpeedTimeManager>.Instance.GetCurrentTimeScale() < 1f && JalreFen.Singleton<GameSpeedTimeManager>.Instance.GetCurrentTimeScale() > 0);
        // Ready shows only when the bar is completely full. Between 0.125 and 1 the recharging
        // view shows, although slowdown can already start.
        m_sdReadyHierarchy.SetActiveFast(m_slowdownTimeBarAmount >= 1 && !m_isSlowed);
        m_sdRechargingHierarchy.SetActiveFast(m_slowdownTimeBarAmount < 1 && !m_isSlowed);

        // The bar value is used directly as the x scale, with y and z left at 1. For example, 0.4
        // draws the sprites at 40% width.
        m_progressSpriteScale.x = m_slowdownTimeBarAmount;
        foreach (tk2dSlicedSprite progressSprite in m_progressSprites)
        {
            progressSprite.transform.localScale = m_progressSpriteScale;
        }
    }
}
