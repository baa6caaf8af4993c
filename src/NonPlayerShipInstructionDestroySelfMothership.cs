using UnityEngine;


/// <summary>
/// If you cant go to the player, exist and do this and perhaps respawn the ship. (fighters fly off and dissapear for mission 4, mission 5 waits until you finish the last destroy waves then exits and respawns the ship)
/// </summary>
public class NonPlayerShipInstructionDestroySelfMothership : NonPlayerShipInstructionBase
{
    // Fields

    [SerializeField]
    private NonPlayerShip m_ship;

    [SerializeField]
    private LargeObjectDestroyDivider m_destroyer;

    [SerializeField]
    private GameObject m_fighterDestroyedOverlay;

    private float m_destroyTime;

    //Private
    private int m_orFighterDestroyedOverlay;
    /// <summary>
    /// Guard so the effect, XP and destroyer run exactly once, because Run keeps being called.
    /// </summary>
    private bool m_hasDoneDestroy;

    private void Awake()
    {
        if (m_fighterDestroyedOverlay != null)
        {
            m_orFighterDestroyedOverlay = m_fighterDestroyedOverlay.GetInstanceID();
        }
    }

    public override bool CanCancel()
    {
        return false;
    }

    public override void DoBegin()
    {
        
    }

    public override void DoCancel()
    {

    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        if(!m_hasDoneDestroy)
        {
            //If we're destroying ourselves then do an effect and give the player some extra XP
            if (m_fighterDestroyedOverlay != null)
            {
                JalreFen.Singleton<PoolManager>.Instance.GetFromPool(m_fighterDestroyedOverlay, m_orFighterDestroyedOverlay).GetComponent<InMissionXPGainedOverlay>().Setup(m_ship.GetShipHull().GetXPToGiveOnDestroy(), base.transform.position);
                JalreFen.Singleton<ObjectiveManager>.Instance.ModifyCurrentXP(m_ship.GetShipHull().GetXPToGiveOnDestroy());
            }

            if (m_destroyer != null)
            {
                m_destroyer.DoDestroy();
            }

            m_hasDoneDestroy = true;
        }

        // Never reports finished, so the runner stays here while the destroyer does its work.
        return InstructionBaseRunResult.IsStillRunning;
    }
}
