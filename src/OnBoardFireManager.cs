/*
 * Tracks fires on the ship's tactical grid: a bool per square marks fire, a list holds the live
 * fire pieces, and a count of flagged squares is kept in step with both. Fires are started by grid
 * coordinate or by ship position, pulled from a pool and set up as OnBoardFirePiece objects, which
 * later spread by calling back into SpawnFire and remove themselves through RemoveFire. Each frame
 * Update rebuilds the set of burning rooms, drives the fire loop audio and reports the number of
 * full fires to the balance influencer. Start must run before any spawn, since it sizes the grid
 * flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnBoardFireManager : MonoBehaviour
{
    [SerializeField]
    private OnBoardCombatShipTacticalGrid m_onBoardGrid;

    [SerializeField]
    private ShipEnvironmentalControlSystem m_environmentalControl;

    [SerializeField]
    private GameObject m_fireFX;

    [SerializeField]
    private WingroveAudio.WingroveAudioVoice m_audioVoice;
    [SerializeField]
    private BalanceReactionInfluencer m_balance;

    [SerializeField]
    private float m_fireAudioMax = 10;

    /// <summary>
    /// Instance ID of the fire prefab, used as the pool key alongside the prefab.
    /// </summary>
    private int m_orFireFX;

    /// <summary>
    /// Piece counts from this frame and the one before, so callers can see a change between frames.
    /// </summary>
    private int m_fireCount = 0;
    private int m_previousFireCount = 0;

    private List<OnBoardFirePiece> m_allFires = new List<OnBoardFirePiece>();
    private HashSet<ShipRoomArea> m_onFireRooms = new HashSet<ShipRoomArea>();

    /// <summary>
    /// Indexed [x, z] in grid coordinates; true where a fire piece occupies the square.
    /// </summary>
    private bool[,] m_fireAreasActive;
    /// <summary>
    /// Number of true entries in m_fireAreasActive, raised in SpawnFire and lowered in RemoveFire.
    /// </summary>
    private int m_numFiresCurrently;

    private float m_fireAudioCurrent;

    private Vector2Int m_size;

    // Start is called before the first frame update
    void Start()
    {
        m_orFireFX = m_fireFX.GetInstanceID();

        m_size = m_onBoardGrid.GetSize();
        m_fireAreasActive = new bool[m_size.x, m_size.y];
    }

    private void SpawnFireDebug()
    {
        // Debug.
        bool success = false;
        while (!success)
        {
            int x = UnityEngine.Random.Range(0, m_fireAreasActive.GetLength(0));
            int z = UnityEngine.Random.Range(0, m_fireAreasActive.GetLength(1));

            success = SpawnFire(x, z, 0);
        }
    }

    private void OnDestroy()
    {

    }

    public List<OnBoardFirePiece> GetAllFires()
    {
        return m_allFires;
    }

    public bool SpawnFire(int x, int z, int level = 0)
    {
        var gridSquare = m_onBoardGrid.GetGridSquare(x, z);

        // A square takes a fire only if it is fire-accessible and not already burning; otherwise
        // the call returns false and changes nothing.
        if (gridSquare.IsFireAccessible() && !m_fireAreasActive[gridSquare.m_gridX, gridSquare.m_gridZ])
        {
            // Create a fire here.
            m_numFiresCurrently++;
            m_fireAreasActive[gridSquare.m_gridX, gridSquare.m_gridZ] = true;

            // Object spawn.
            GameObject fireNew = JalreFen.Singleton<PoolManager>.Instance.GetFromPoolNoReparent(m_fireFX, m_orFireFX);
            // The pool fetch does not reparent, so the piece is attached here to place it in
            // ship-local space.
            fireNew.transform.parent = this.transform;
            fireNew.transform.localPosition = gridSquare.m_shipLocalCentrePosition;

            OnBoardFirePiece firePiece = fireNew.GetComponent<OnBoardFirePiece>();
            firePiece.SetUp(gridSquare, level);
            m_allFires.Add(firePiece);

            bool otherFireFound = false;
            // Visits the 3x3 block around (x, z): z2 0 gives offset (-1,-1), 4 gives (0,0) and is
            // skipped, 8 gives (1,1). The new square is already flagged, which is why the centre
            // must be left out.
            for (int z2 = 0; z2 < 9; z2++)
            {
                int tryX = x + (z2 % 3) - 1;
                int tryZ = z + (z2 / 3) - 1;
                if (tryX != x || tryZ != z)
                {
                    if (tryX >= 0 && tryX < m_fireAreasActive.GetLength(0) && tryZ >= 0 && tryZ < m_fireAreasActive.GetLength(1))
                    {
                        otherFireFound = otherFireFound || IsSquareOnFire(tryX, tryZ);
                    }
                }
            }

            // A fire with no burning neighbour is a new outbreak: it is counted in the
            // fires-started stat and voiced by the nearest crew member by straight-line ship-local
            // distance; with no crew, null is passed.
            if (!otherFireFound)
            {
                JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetStats().GetFiresStarted().Increment();

                // Find nearest crew.
                CharacterAvatar nearest = null;
                float nearestDist = 0f;
                foreach (CharacterAvatar ca in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
                {
                    float dist = Vector3.Distance(ca.GetPositionConverter().GetShipLocalPosition(), gridSquare.m_shipLocalCentrePosition);
                    if (nearest == null || dist < nearestDist)
                    {
                        nearest = ca;
                        nearestDist = dist;
                    }
                }
                
                JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.FireSpotted , nearest, null);
            }
            
            return true;
        }

        return false;
    }

    public void SpawnFire(Vector3 shipNavmeshPosition)
    {
        var gridSquare = m_onBoardGrid.GetGridSquare(shipNavmeshPosition);

        // Unlike the coordinate overload, a square whose related door is closed gets no fire;
        // fires started here are always level 0.
        if (gridSquare.IsFireAccessible() && !m_fireAreasActive[gridSquare.m_gridX, gridSquare.m_gridZ])
        {
            // Check for room availability, door should be open.
            bool availableForFire = true;

            if (gridSquare.m_relatedDoor != null)
            {
                if (!gridSquare.m_relatedDoor.IsOpen())
                {
                    availableForFire = false;
                }
            }

            if (availableForFire)
            {
                // Create a fire here.
                SpawnFire(gridSquare.m_gridX, gridSquare.m_gridZ, 0);
            }
        }
    }

    public float GetPercentageOnFire()
    {
        // Returns a fraction rather than a percentage: on a 10 by 10 grid with 33 fires it gives
        // 33 / 99, about 0.33.
        return ((float)m_numFiresCurrently) / ((float)(m_fireAreasActive.Length - 1));
    }

    public bool IsSquareOnFire(int x, int z)
    {
        return m_fireAreasActive[x, z];
    }

    /// <summary>
    /// Checks the square of side 2*sr+1 centred on (x, z), clipped to the grid; sr 0 checks only
    /// (x, z), and a negative sr checks nothing and returns false.
    /// </summary>
    public bool IsAreaOnFire(int x, int z, int sr)
    {
        for (int u = -sr; u <= sr; u++)
        {
            for (int v = -sr; v <= sr; v++)
            {
                int dx = x + u;
                int dz = z + v;

                if (dx >= 0 && dx < m_size.x && dz >= 0 && dz < m_size.y)
                {
                    if (m_fireAreasActive[dx, dz])
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Ranks fires by walk-path length from the character to each fire's interaction start point,
    /// not by straight distance; returns null when there are no fires or all are skipped as being
    /// in purging rooms.
    /// </summary>
    public OnBoardFirePiece GetFireNearest(CharacterAvatar character, bool ignorePurgingRooms)
    {
        // This is probably pretty slow!
        float closestDist = 0.0f;
        OnBoardFirePiece closest = null;

        foreach (OnBoardFirePiece ofp in m_allFires)
        {
            Vector3 endGridLocalPosition = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(
                ofp.GetInteractiveItem().GetInteractionStartPosition(character.transform.position).transform.position);

            // Check if the item is in a purging room, ignore it if it's already in one.
            bool ignoreDueToPurging = false;
            if (ignorePurgingRooms)
            {
                ShipRoomArea endRoom = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquare(endGridLocalPosition).m_relatedRoom;
                if (endRoom != null && JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetPurgeSystem().IsPurgingRoom(endRoom, false))
                {
                    ignoreDueToPurging = true;
                }
            }

            if (!ignoreDueToPurging)
            {
                float thisDist = character.GetMovementController().GetWalkPath(
                    endGridLocalPosition, ofp.GetInteractiveItem().GetContainerAreaOverride(), null).GetPathLength();

                if (closest == null || thisDist < closestDist)
                {
                    closestDist = thisDist;
                    closest = ofp;
                }
            }
        }

        return closest;
    }

    public OnBoardFirePiece GetFireAt(int x, int z)
    {
        // List.Find gives null when no piece sits on that square.
        return m_allFires.Find((f) => { return f.GetGridSquare().m_gridX == x && f.GetGridSquare().m_gridZ == z; });
    }

    public void RemoveFire(int x, int z)
    {
        // Only acts when the square is flagged, so a repeated call for the same square does
        // nothing.
        if (m_fireAreasActive[x, z])
        {
            // Remove a fire, if needed.
            m_fireAreasActive[x, z] = false;
            m_numFiresCurrently--;

            int index = m_allFires.FindIndex((f) => { return f.GetGridSquare().m_gridX == x && f.GetGridSquare().m_gridZ == z; });
            // Destroys the piece's GameObject and drops it from the list at the same index.
            Object.Destroy(m_allFires[index].gameObject);
            m_allFires.RemoveAt(index);
        }
    }

    public int GetPreviousFireCount()
    {
        return m_previousFireCount;
    }
    
    public int GetFireCount()
    {
        return m_fireCount;
    }

    public bool IsRoomOnFire(ShipRoomArea sra)
    {
        return m_onFireRooms.Contains(sra);
    }

    private void Update()
    {
        m_previousFireCount = m_fireCount;

        // Counts every piece in the list, including ones in their removal delay.
        m_fireCount = m_allFires.Count;

        int numFull = 0;

        m_onFireRooms.Clear();
        foreach (OnBoardFirePiece f in m_allFires)
        {
            if (f.IsFireFull())
            {
                numFull++;
            }

            // The room set is rebuilt each frame; a square with no room adds null to it.
            m_onFireRooms.Add(f.GetGridSquare().m_relatedRoom);
        }

        // Audio intensity is the full-fire count over m_fireAudioMax, clamped to 0..1; with the
        // default 10 and 4 full fires it is 0.4.
        float fireNormalised = Mathf.Clamp01(((float)numFull) / m_fireAudioMax);

        // The loop start and stop events post only when the level crosses zero, so each fires once
        // per on-off transition.
        if (fireNormalised > 0 && m_fireAudioCurrent == 0)
        {
            WingroveAudio.WingroveRoot.Instance.PostEventGO("FIRELOOP_START", (WingroveAudio.IWingroveAudioVoice)m_audioVoice.GetAudioVoiceTarget());
        }
        else if (fireNormalised == 0 && m_fireAudioCurrent > 0)
        {
            WingroveAudio.WingroveRoot.Instance.PostEventGO("FIRELOOP_STOP", (WingroveAudio.IWingroveAudioVoice)m_audioVoice.GetAudioVoiceTarget());
        }

        WingroveAudio.WingroveRoot.Instance.SetParameterGlobal(AudioNames.GameSFXAudioEvents.GlobalParameters.CacheVal_FireAmount(), fireNormalised);
        m_fireAudioCurrent = fireNormalised;

        // Balance difficulty uses a fixed divisor of 10, independent of m_fireAudioMax.
        m_balance.SetDifficultyValue(Mathf.Clamp01(((float)numFull) / 10.0f));
    }
}
