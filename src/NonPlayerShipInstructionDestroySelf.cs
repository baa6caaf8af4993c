using UnityEngine;


/// <summary>
/// If you cant go to the player, exist and do this and perhaps respawn the ship. (fighters fly off and dissapear for mission 4, mission 5 waits until you finish the last destroy waves then exits and respawns the ship)
/// </summary>
public class NonPlayerShipInstructionDestroySelf : NonPlayerShipInstructionBase
{
    // Fields

    [SerializeField]
    private NonPlayerShip m_ship;

    [SerializeField]
    private FighterDestroyDivider m_destroyer;

    [SerializeField]
    private NonPlayerShipAlignmentBookingShare m_bookingShare;

    [SerializeField]
    private GameObject m_fighterDestroyedOverlay;

    [SerializeField]
    private float m_delayMin;

    [SerializeField]
    private float m_delayMax;

    private float m_destroyTime;
    private float m_t;
    private float m_delay;
    //Private
    private int m_orFighterDestroyedOverlay;

    private void Awake()
    {
        if (m_fighterDestroyedOverlay != null)
        {
            m_orFighterDestroyedOverlay = m_fighterDestroyedOverlay.GetInstanceID();
        }
    }

    public override bool CanCancel()
    {
        // Cannot be cancelled once started, so the destruction always happens.
        return false;
    }

    public override void DoBegin()
    {
        // Random delay staggers self-destructs, so ships in a group do not all vanish at the same
        // moment.
        m_delay = Random.Range(m_delayMin, m_delayMax);
    }

    public override void DoCancel()
    {

    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        m_t += Time.deltaTime;

        if (m_t >= m_delay)
        {
            // The alignment slot is handed back before destruction so other ships can book it.
            if(m_bookingShare != null)
            {
                m_bookingShare.ReturnCurrentAlignment();
            }

            //If we're destroying ourselves then do an effect and give the player some extra XP
            if (m_fighterDestroyedOverlay != null)
            {
                int xpToGive = m_ship.GetShipHull().GetXPToGiveOnDestroy();

                // Ships worth no XP skip both the overlay and the XP award.
                if (xpToGive != 0)
                {
                    JalreFen.Singleton<PoolManager>.Instance.GetFromPool(m_fighterDestroyedOverlay, m_orFighterDestroyedOverlay).GetComponent<InMissionXPGainedOverlay>().Setup(xpToGive, base.transform.position);
                    JalreFen.Singleton<ObjectiveManager>.Instance.ModifyCurrentXP(xpToGive);
                }
            }

            if (m_destroyer != null)
            {
                m_destroyer.DoDestroy();
            }
            
            // Destroys the whole ship object, not just this component.
            Destroy(this.gameObject);
            return InstructionBaseRunResult.IsFinished;
        }
        else
        {
            return InstructionBaseRunResult.IsStillRunning;
        }

    }
}
