/*
 * Marks a character as a combat target with a team, an avatar, a stealth flag and a current
 * tactical grid square. Each frame it keeps itself in OnBoardTargetManager's list for its team
 * only while its health state is Normal. It also removes itself on destroy if it is still listed.
 * Stealth does not affect registration; OnBoardTargetFinder skips stealthed targets itself.
 */
using UnityEngine;

public class OnBoardTarget : MonoBehaviour
{
    public enum TargetTeam
    {
        PlayerTeam = 0,
        EnemyTeam = 1
    }

    [SerializeField] private CharacterHealthState m_healthState;

    [SerializeField] private TargetTeam m_team;

    [SerializeField] private CharacterAvatar m_avatar;

    private bool m_stealthed;

    /// <summary>
    /// Stays null until SetGridSquare is called.
    /// </summary>
    private OnBoardCombatShipTacticalGrid.ShipGridSquare m_currentGridSquare = null;

    private bool m_isRegistered;

    public OnBoardCombatShipTacticalGrid.ShipGridSquare GetCurrentGridSquare()
    {
        return m_currentGridSquare;
    }

    public void SetGridSquare(OnBoardCombatShipTacticalGrid.ShipGridSquare square)
    {
        m_currentGridSquare = square;
    }

    public TargetTeam GetTeam()
    {
        return m_team;
    }

    public CharacterAvatar GetAvatar()
    {
        return m_avatar;
    }

    public void SetStealthed(bool isStealthed)
    {
        m_stealthed = isStealthed;
    }

    public bool IsStealthed()
    {
        return m_stealthed;
    }

    public bool IsIdle()
    {
        return GetAvatar().GetInstructionRunner().IsIdle();
    }

    private void Update()
    {
        bool shouldBeRegistered = m_healthState.GetCurrentState() == CharacterHealthState.CharacterState.Normal;

        // The manager is called only when the state changes, since its lists do not filter out
        // duplicate adds.
        if (shouldBeRegistered != m_isRegistered)
        {
            if (shouldBeRegistered)
            {
                JalreFen.Singleton<OnBoardTargetManager>.Instance.RegisterTarget(this);
            }
            else
            {
                JalreFen.Singleton<OnBoardTargetManager>.Instance.RemoveTarget(this);
            }

            m_isRegistered = shouldBeRegistered;
        }
    }

    private void OnDestroy()
    {
        if (m_isRegistered)
        {
            JalreFen.Singleton<OnBoardTargetManager>.Instance.RemoveTarget(this);
        }
    }
}
