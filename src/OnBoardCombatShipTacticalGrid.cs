/*
 * Divides a ship's interior into a regular grid of squares, records where characters can stand or
 * fire, and tracks which squares are occupied each frame. In the editor, RebuildGrid probes
 * colliders to fill the serialized squares and each square's lists of clear and blocked nearby
 * squares. RebuildVisOnly recomputes only those lists, and the toggle methods adjust single
 * squares in between. At runtime Awake builds a 2D lookup from the serialized array, Update
 * refills the occupancy tables from every enemy and player target, and the query methods choose
 * free squares from coordinate lists using that lookup and those tables.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Squares are addressed by integer pairs (gridX, gridZ), where gridX counts cell steps along
/// ship-local x and gridZ counts steps along ship-local z from m_gridStartPositionShipLocal.
/// </summary>
public class OnBoardCombatShipTacticalGrid : JalreFen.Singleton<OnBoardCombatShipTacticalGrid>
{
    /// <summary>
    /// One cell of the grid, serialized so the editor-built data survives into play mode; the
    /// Vector2Int arrays store neighbour coordinates as (gridX, gridZ) in x and y.
    /// </summary>
    [System.Serializable]
    public class ShipGridSquare
    {
        [SerializeField] public int m_gridX;
        [SerializeField] public int m_gridZ;
        [SerializeField] public bool m_accessible;
        /// <summary>
        /// Set only through ToggleForceFireSquare; it lets an otherwise blocked square still count
        /// for firing via IsFireAccessible.
        /// </summary>
        [SerializeField] public bool m_forceFireAccessible;
        /// <summary>
        /// Cell centre in the ship's local space at floor height; world positions come from
        /// transform.TransformPoint, so they follow the ship as it moves.
        /// </summary>
        [SerializeField] public Vector3 m_shipLocalCentrePosition;
        /// <summary>
        /// Squares with an unobstructed ray from this square within m_fireDistance, filled
        /// farthest-first by the rebuild methods.
        /// </summary>
        [SerializeField] public Vector2Int[] m_lineOfSightToThisPositions;
        /// <summary>
        /// Squares within m_coverDistance whose ray from this square is blocked by an interior
        /// collider, also filled farthest-first.
        /// </summary>
        [SerializeField] public Vector2Int[] m_goodCoverFromThisPositions;
        [SerializeField] public Vector2Int[] m_supportThisPositions;

        [SerializeField] public ShipRoomArea m_relatedRoom;
        [SerializeField] public ShipOpenableDoor m_relatedDoor;
        [SerializeField] public List<DamageableCollider> m_damageableColliders;
        /// <summary>
        /// Set by RemoveAsAimFrom; the gizmo shows it in cyan.
        /// </summary>
        [SerializeField] public bool m_notGoodToFireFrom;

        public bool IsFireAccessible()
        {
            return m_accessible || m_forceFireAccessible;
        }
    }

    /// <summary>
    /// Cell edge length in ship-local units, used for stepping, for index rounding and for the
    /// probe and gizmo radii.
    /// </summary>
    [SerializeField] private float m_gridSpaceSize = 0.8f;
    /// <summary>
    /// Fire and cover ranges are Manhattan distances in cells, so a fire distance of 4 includes
    /// offset (2, 2) but not (3, 2).
    /// </summary>
    [SerializeField] private int m_fireDistance = 4;
    [SerializeField] private int m_coverDistance = 6;

    /// <summary>
    /// The end bound is exclusive per axis: with start x 0, end x 4.5 and size 0.8 the columns sit
    /// at 0, 0.8, 1.6, 2.4, 3.2 and 4.0, giving six columns.
    /// </summary>
    [SerializeField] private Vector3 m_gridStartPositionShipLocal;
    [SerializeField] private Vector3 m_gridEndPositionShipLocal;
    /// <summary>
    /// Flat array written row by row, with ship-local z in the outer loop; it is the serialized
    /// source of m_gridLookUp.
    /// </summary>
    [SerializeField] private ShipGridSquare[] m_grid;

    [SerializeField] private bool m_showGizmos;

    /// <summary>
    /// Coordinates of the square whose cover and line-of-sight links the gizmo draws.
    /// </summary>
    [SerializeField] public int m_debugX;
    [SerializeField] public int m_debugZ;

    /// <summary>
    /// Indexed [gridX, gridZ]; it is not serialized, so it is rebuilt by Initialise, RebuildGrid or
    /// RebuildVisOnly before GetGridSquare(int, int) can be used.
    /// </summary>
    private ShipGridSquare[,] m_gridLookUp;
    private bool m_isInitialised;

    /// <summary>
    /// Colour priority per square: accessible is green (blue with a door), otherwise force-fire is
    /// orange and anything else red, and a not-good-to-fire flag overrides all three with cyan.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (m_showGizmos)
        {
            foreach (ShipGridSquare tile in m_grid)
            {
                Vector3 pos = transform.TransformPoint(tile.m_shipLocalCentrePosition);

                Color color = Gizmos.color;
                if (tile.m_accessible)
                {
                    Gizmos.color = Color.green;
                    if (tile.m_relatedDoor != null)
                    {
                        Gizmos.color = Color.blue;
                    }
                }
                else if (tile.m_forceFireAccessible)
                {
                    Gizmos.color = new Color(1, 0.4f, 0);
                }
                else
                {
                    Gizmos.color = Color.red;
                }

                if (tile.m_notGoodToFireFrom)
                {
                    Gizmos.color = Color.cyan;
                }

                // The debug square is drawn solid white; every other square is a wire sphere half
                // a cell across.
                if (tile.m_gridX == m_debugX && tile.m_gridZ == m_debugZ)
                {
                    Gizmos.color = Color.white;
                    Gizmos.DrawSphere(pos, m_gridSpaceSize * 0.5f);
                }
                else
                {
                    Gizmos.DrawWireSphere(pos, m_gridSpaceSize * 0.5f);
                }

                // Lines start one unit above the debug square; red lines go to its blocked cover
                // squares and green ones to its clear line-of-sight squares.
                if (tile.m_gridX == m_debugX && tile.m_gridZ == m_debugZ)
                {
                    Gizmos.color = Color.red;
                    foreach (Vector2Int t in tile.m_goodCoverFromThisPositions)
                    {
                        // GetGridSquareEditor scans m_grid directly, so this works in edit mode
                        // when m_gridLookUp has not been built.
                        ShipGridSquare shipGridSquare = this.GetGridSquareEditor(t.x, t.y);
                        Gizmos.DrawLine(pos + Vector3.up, transform.TransformPoint(shipGridSquare.m_shipLocalCentrePosition));
                    }

                    Gizmos.color = Color.green;
                    foreach (Vector2Int t in tile.m_lineOfSightToThisPositions)
                    {
                        ShipGridSquare shipGridSquare = this.GetGridSquareEditor(t.x, t.y);
                        Gizmos.DrawLine(pos + Vector3.up, transform.TransformPoint(shipGridSquare.m_shipLocalCentrePosition));
                    }
                }

                // Restoring the saved colour keeps later gizmo code unaffected by this square's
                // colour.
                Gizmos.color = color;
            }
        }
    }

    /// <summary>
    /// Rebuilds every square from the physics scene in two passes: a per-cell probe sets room,
    /// door, damageable colliders and accessibility, then a per-square raycast pass fills the cover
    /// and line-of-sight lists. Manual toggles on the previous m_grid are lost because new squares
    /// replace it.
    /// </summary>
    public void RebuildGrid()
    {
        List<ShipGridSquare> tiles = new List<ShipGridSquare>();

        Vector3 pos = m_gridStartPositionShipLocal;

        int xC = 0;
        int zC = 0;
        while (pos.z < m_gridEndPositionShipLocal.z)
        {
            pos.x = m_gridStartPositionShipLocal.x;
            zC = 0;
            while (pos.x < m_gridEndPositionShipLocal.x)
            {
                ShipGridSquare tile = new ShipGridSquare();
                // zC counts steps along local x and xC steps along local z, so m_gridX is the
                // column along x and m_gridZ is the row along z despite the counter names.
                tile.m_gridX = zC;
                tile.m_gridZ = xC;
                tile.m_shipLocalCentrePosition = pos;
                // Squares start accessible; each of the three checks below can only turn that off.
                tile.m_accessible = true;

                // Probe sphere is a quarter cell in radius, 0.8 units above the floor point.
                Collider[] overlapSphere = Physics.OverlapSphere(transform.TransformPoint(pos) + new Vector3(0, 0.8f, 0), m_gridSpaceSize * 0.25f);
                ShipOpenableDoor sod = null;
                tile.m_damageableColliders = new List<DamageableCollider>();
                foreach (Collider collider in overlapSphere)
                {
                    // If several room colliders overlap, the last one reported wins.
                    if (collider.GetComponent<ShipRoomArea>() != null)
                    {
                        tile.m_relatedRoom = collider.GetComponent<ShipRoomArea>();
                    }

                    if (collider.gameObject.layer == LayerMask.NameToLayer("ShipInternalColliders"))
                    {
                        // An interior collider blocks standing unless its name marks it as floor,
                        // ceiling, door or panel.
                        if (!collider.gameObject.name.Contains("Floor") && !collider.gameObject.name.Contains("Ceiling") && !collider.gameObject.name.Contains("Door") && !collider.gameObject.name.Contains("Panel"))
                        {
                            tile.m_accessible = false;
                        }

                        if(collider.gameObject.name.Contains("Door") || collider.gameObject.name.Contains("Panel"))
                        {
                            ShipOpenableDoor opDoor = collider.gameObject.GetComponent<ShipOpenableDoor>();
                            if(opDoor == null)
                            {
                                // Falls back to the parent because the door component may sit one
                                // level above the collider that was hit.
                                opDoor = collider.transform.parent.gameObject.GetComponent<ShipOpenableDoor>();
                            }

                            if (opDoor != null)
                            {
                                sod = opDoor;
                            }
                        }
                    }
                        
                    if(collider.GetComponent<DamageableCollider>() != null)
                    {
                        tile.m_damageableColliders.Add(collider.GetComponent<DamageableCollider>());
                    }
                }
                tile.m_relatedDoor = sod;

                // Casts down from 0.2 units above the centre; a hit counts as floor when its name
                // contains "Floor" or its bounds are exactly 0.25 units tall.
                RaycastHit[] raycastHits = Physics.RaycastAll(transform.TransformPoint(pos) + new Vector3(0, 0.2f, 0), Vector3.down);
                bool foundFloor = false;
                foreach(RaycastHit hit in raycastHits)
                {
                    if(!hit.collider.name.Contains("Floor"))
                    {
                        if (hit.collider.bounds.size.y != 0.25f)
                        {
                            continue;
                        }
                    }
                    foundFloor = true;
                }
                if (!foundFloor)
                {
                    tile.m_accessible = false;
                }

                // A square outside every room is never accessible, even with a floor under it.
                if(tile.m_relatedRoom == null)
                {
                    tile.m_accessible = false;
                }

                zC += 1;
                pos.x += m_gridSpaceSize;
                tiles.Add(tile);
            }

            xC += 1;
            pos.z += m_gridSpaceSize;
        }

        m_grid = tiles.ToArray();

        int maxX = 0;
        int maxZ = 0;
        foreach(ShipGridSquare square in m_grid)
        {
            maxX = Mathf.Max(square.m_gridX, maxX);
            maxZ = Mathf.Max(square.m_gridZ, maxZ);
        }

        // Sized from the largest indices so every square fits; rows all have the same column count
        // because each row starts from the same x.
        m_gridLookUp = new ShipGridSquare[maxX + 1, maxZ + 1];
        foreach (ShipGridSquare square in m_grid)
        {
            m_gridLookUp[square.m_gridX, square.m_gridZ] = square;
        }

        foreach (ShipGridSquare square in m_grid)
        {
            // The scan window is a square of half-width equal to the larger range; offsets beyond
            // a category's own Manhattan range are raycast but then dropped.
            int maxHere = Mathf.Max(m_coverDistance, m_fireDistance);

            // One bucket per Manhattan distance from 0 up to the range, so results can later be
            // gathered farthest-first.
            List<Vector2Int>[] maps = new List<Vector2Int>[m_coverDistance+1];
            List<Vector2Int>[] firemaps = new List<Vector2Int>[m_fireDistance + 1];
            for(int i = 0; i < m_fireDistance + 1; i++)
            {
                firemaps[i] = new List<Vector2Int>();
            }
            for(int i = 0; i < m_coverDistance + 1; i++)
            {
                maps[i] = new List<Vector2Int>();
            }
            for (int x = -maxHere; x <= maxHere; x++)
            {
                for (int z = -maxHere; z <= maxHere; z++)
                {
                    int xParam = x + square.m_gridX;
                    int zParam = z + square.m_gridZ; 
                    if(xParam >= 0 && xParam <= maxX && zParam >= 0 && zParam <= maxZ)
                    {
                        // Only accessible target squares are considered, so force-fire-only
                        // squares never appear in either list.
                        if(m_gridLookUp[xParam, zParam].m_accessible)
                        {
                            Vector3 posLocal = square.m_shipLocalCentrePosition + new Vector3(x * m_gridSpaceSize, 0, z * m_gridSpaceSize);

                            Vector3 posWorld = transform.TransformPoint(square.m_shipLocalCentrePosition);
                            Vector3 posWorldHeLook = transform.TransformPoint(posLocal);

                            // The ray starts 0.8 units above this square, at the probe height, and
                            // runs the horizontal distance to the target square.
                            RaycastHit[] raycastHits = Physics.RaycastAll(posWorld + new Vector3(0, 0.8f, 0), (posWorldHeLook - posWorld).normalized, (posWorldHeLook - posWorld).magnitude);

                            bool clear = true;
                            foreach(RaycastHit hit in raycastHits)
                            {
                                if(hit.collider.gameObject.layer == LayerMask.NameToLayer("ShipInternalColliders"))
                                {
                                    // Only non-floor, non-ceiling interior colliders block, so
                                    // doors and panels on that layer also count as obstructions
                                    // here.
                                    if (!hit.collider.gameObject.name.Contains("Floor") && !hit.collider.gameObject.name.Contains("Ceiling"))
                                    {
                                        clear = false;
                                    }
                                }
                            }

                            int distance = Mathf.Abs(x) + Mathf.Abs(z);
                            // Clear targets go to line-of-sight buckets, blocked ones to cover
                            // buckets, each only within its own range.
                            if (clear)
                            {
                                if(distance <= m_fireDistance)
                                {
                                    firemaps[distance].Add(new Vector2Int(xParam, zParam));
                                }
                            }
                            else if(distance <= m_coverDistance)
                            {
                                maps[distance].Add(new Vector2Int(xParam, zParam));
                            }
                        }
                    }
                }
            }

            {
                List<Vector2Int> lof = new List<Vector2Int>();
                // Bucket 0 (the square itself) is never read. The limit check runs before each
                // bucket is appended, so whole buckets go in and the list can pass 12: buckets of
                // 10 and 8 give 18 before the loop stops.
                for (int i = m_coverDistance; i >= 1; i--)
                {
                    if (lof.Count > 12)
                    {
                        break;
                    }
                    lof.AddRange(maps[i]);
                }
                square.m_goodCoverFromThisPositions = lof.ToArray();

                List<Vector2Int> lotts = new List<Vector2Int>();
                for (int i = m_fireDistance; i >= 1; i--)
                {
                    if (lotts.Count > 12)
                    {
                        break;
                    }
                    lotts.AddRange(firemaps[i]);
                }
                square.m_lineOfSightToThisPositions = lotts.ToArray();
            }
        }
    }

    /// <summary>
    /// Same neighbour pass as RebuildGrid but on the existing m_grid without re-probing colliders,
    /// so accessibility toggles are kept while any RemoveAsAimFrom edits to the line-of-sight lists
    /// are recomputed away.
    /// </summary>
    public void RebuildVisOnly()
    {
        int maxX = 0;
        int maxZ = 0;
        foreach (ShipGridSquare square in m_grid)
        {
            maxX = Mathf.Max(square.m_gridX, maxX);
            maxZ = Mathf.Max(square.m_gridZ, maxZ);
        }

        m_gridLookUp = new ShipGridSquare[maxX + 1, maxZ + 1];
        foreach (ShipGridSquare square in m_grid)
        {
            m_gridLookUp[square.m_gridX, square.m_gridZ] = square;
        }

        foreach (ShipGridSquare square in m_grid)
        {
            int maxHere = Mathf.Max(m_coverDistance, m_fireDistance);

            List<Vector2Int>[] maps = new List<Vector2Int>[m_coverDistance + 1];
            List<Vector2Int>[] firemaps = new List<Vector2Int>[m_fireDistance + 1];
            for (int i = 0; i < m_fireDistance + 1; i++)
            {
                firemaps[i] = new List<Vector2Int>();
            }
            for (int i = 0; i < m_coverDistance + 1; i++)
            {
                maps[i] = new List<Vector2Int>();
            }
            for (int x = -maxHere; x <= maxHere; x++)
            {
                for (int z = -maxHere; z <= maxHere; z++)
                {
                    int xParam = x + square.m_gridX;
                    int zParam = z + square.m_gridZ;
                    if (xParam >= 0 && xParam <= maxX && zParam >= 0 && zParam <= maxZ)
                    {
                        if (m_gridLookUp[xParam, zParam].m_accessible)
                        {
                            Vector3 posLocal = square.m_shipLocalCentrePosition + new Vector3(x * m_gridSpaceSize, 0, z * m_gridSpaceSize);

                            Vector3 posWorld = transform.TransformPoint(square.m_shipLocalCentrePosition);
                            Vector3 posWorldHeLook = transform.TransformPoint(posLocal);

                            RaycastHit[] raycastHits = Physics.RaycastAll(posWorld + new Vector3(0, 0.8f, 0), (posWorldHeLook - posWorld).normalized, (posWorldHeLook - posWorld).magnitude);

                            bool clear = true;
                            foreach (RaycastHit hit in raycastHits)
                            {
                                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("ShipInternalColliders"))
                                {
                                    if (!hit.collider.gameObject.name.Contains("Floor") && !hit.collider.gameObject.name.Contains("Ceiling"))
                                    {
                                        clear = false;
                                    }
                                }
                            }

                            int distance = Mathf.Abs(x) + Mathf.Abs(z);
                            if (clear)
                            {
                                if (distance <= m_fireDistance)
                                {
                                    firemaps[distance].Add(new Vector2Int(xParam, zParam));
                                }
                            }
                            else if (distance <= m_coverDistance)
                            {
                                maps[distance].Add(new Vector2Int(xParam, zParam));
                            }
                        }
                    }
                }
            }

            List<Vector2Int> lof = new List<Vector2Int>();
            for (int i = m_coverDistance; i >= 1; i--)
            {
                // Same farthest-first gathering as in RebuildGrid, so the cap of 12 can be
                // overshot by the last bucket added.
                if (lof.Count > 12)
                {
                    break;
                }
                lof.AddRange(maps[i]);
            }
            square.m_goodCoverFromThisPositions = lof.ToArray();

            List<Vector2Int> lotts = new List<Vector2Int>();
            for (int i = m_fireDistance; i >= 1; i--)
            {
                if (lotts.Count > 12)
                {
                    break;
                }
                lotts.AddRange(firemaps[i]);
            }
            square.m_lineOfSightToThisPositions = lotts.ToArray();
        }
    }

    /// <summary>
    /// Occupancy tables, cleared and refilled at the start of every Update; queries made later in a
    /// frame see the positions recorded in that frame.
    /// </summary>
    private Dictionary<OnBoardTarget, ShipGridSquare> m_occupiedSquaresByTarget = new Dictionary<OnBoardTarget, ShipGridSquare>();
    private Dictionary<ShipGridSquare, int> m_occupiedCount = new Dictionary<ShipGridSquare, int>();
    private Dictionary<ShipGridSquare, int> m_occupiedIdleCount = new Dictionary<ShipGridSquare, int>();
    /// <summary>
    /// May hold the same square more than once when several targets share it.
    /// </summary>
    private List<ShipGridSquare> m_occupiedGridSquares = new List<ShipGridSquare>();

    private void Awake()
    {
        Initialise();
    }

    /// <summary>
    /// Builds m_gridLookUp from the serialized m_grid once; GetSize also calls it so the size is
    /// available before Awake has run.
    /// </summary>
    private void Initialise()
    {
        if (!m_isInitialised)
        {
            int maxX = 0;
            int maxZ = 0;
            foreach (ShipGridSquare square in m_grid)
            {
                maxX = Mathf.Max(square.m_gridX, maxX);
                maxZ = Mathf.Max(square.m_gridZ, maxZ);
            }

            m_gridLookUp = new ShipGridSquare[maxX + 1, maxZ + 1];
            foreach (ShipGridSquare square in m_grid)
            {
                m_gridLookUp[square.m_gridX, square.m_gridZ] = square;
            }
            m_isInitialised = true;
        }
    }

    private void SetGridStatus(OnBoardTarget obt)
    {
        // The target's ship-local position is turned into indices by rounding; with size 0.8, an x
        // offset of 1.9 gives 2.375 and column 2.
        Vector3 posLocalToMe = obt.GetAvatar().GetPositionConverter().GetShipLocalPosition() - m_gridStartPositionShipLocal;
        Vector3 gridCoordNotRounded = posLocalToMe / m_gridSpaceSize;
        int xGrid = Mathf.RoundToInt(gridCoordNotRounded.x);
        int zGrid = Mathf.RoundToInt(gridCoordNotRounded.z); 

        // A target outside the z range gets a null square, but one outside the x range is left
        // with whatever square it had before.
        if(xGrid >= 0 && xGrid < m_gridLookUp.GetLength(0))
        {
            if(zGrid >= 0 && zGrid < m_gridLookUp.GetLength(1))
            {
                obt.SetGridSquare(m_gridLookUp[xGrid, zGrid]);

                m_occupiedSquaresByTarget[obt] = m_gridLookUp[xGrid, zGrid];
                m_occupiedGridSquares.Add(m_gridLookUp[xGrid, zGrid]);

                { // Do Count
                    int thisCount = 0;
                    m_occupiedCount.TryGetValue(m_gridLookUp[xGrid, zGrid], out thisCount);
                    m_occupiedCount[m_gridLookUp[xGrid, zGrid]] = thisCount + 1;
                }

                { // Do Idle Count
                    int thisCount = 0;
                    // The idle entry is written even when the target is not idle, so every
                    // occupied square has an idle count key for SquareHasDoubleIdle.
                    m_occupiedIdleCount.TryGetValue(m_gridLookUp[xGrid, zGrid], out thisCount);
                    if (obt.IsIdle())
                    {
                        m_occupiedIdleCount[m_gridLookUp[xGrid, zGrid]] = thisCount + 1;
                    }
                    else
                    {
                        m_occupiedIdleCount[m_gridLookUp[xGrid, zGrid]] = thisCount;
                    }
                }
            }
            else
            {
                obt.SetGridSquare(null);
            }
        }
    }

    /// <summary>
    /// Linear scan over m_grid, so it works in the editor without the lookup; it changes only the
    /// flag and not the neighbour lists.
    /// </summary>
    public void ToggleForceFireSquare(int x, int z)
    {
        foreach (ShipGridSquare square in m_grid)
        {
            if (square.m_gridX == x && square.m_gridZ == z)
            {
                square.m_forceFireAccessible = !square.m_forceFireAccessible;
            }
        }
    }

    /// <summary>
    /// Neighbour lists are not recomputed here; RebuildVisOnly picks up the new flag, whereas
    /// RebuildGrid would reset it.
    /// </summary>
    public void ToggleForceAccessible(int x, int z)
    {
        foreach (ShipGridSquare square in m_grid)
        {
            if (square.m_gridX == x && square.m_gridZ == z)
            {
                square.m_accessible = !square.m_accessible;
            }
        }
    }

    /// <summary>
    /// Removes (x, z) from every square's line-of-sight list and marks that square itself as not
    /// good to fire from.
    /// </summary>
    public void RemoveAsAimFrom(int x, int z)
    {
        foreach (ShipGridSquare square in m_grid)
        {
            List<Vector2Int> posTheyCanSeeUs = new List<Vector2Int>();
            foreach(Vector2Int v2i in square.m_lineOfSightToThisPositions)
            {
                if(v2i.x != x || v2i.y != z)
                {
                    posTheyCanSeeUs.Add(v2i);
                }
            }
            square.m_lineOfSightToThisPositions = posTheyCanSeeUs.ToArray();

            if(square.m_gridX == x && square.m_gridZ == z)
            {
                square.m_notGoodToFireFrom = true;
            }
        }
    }

    /// <summary>
    /// Returns null for indices outside the lookup; needs m_gridLookUp to have been built.
    /// </summary>
    public ShipGridSquare GetGridSquare(int x, int z)
    {
        if (x >= 0 && x < m_gridLookUp.GetLength(0))
        {
            if (z >= 0 && z < m_gridLookUp.GetLength(1))
            {
                return m_gridLookUp[x, z];
            }
        }
        return null;
    }

    public ShipGridSquare GetGridSquareEditor(int x, int z)
    {
        foreach (ShipGridSquare square in m_grid)
        {
            if (square.m_gridX == x && square.m_gridZ == z)
            {
                return square;
            }
        }
        return null;
    }

    /// <summary>
    /// Picks uniformly among listed squares that are unoccupied this frame and pass additionalTest,
    /// or returns null when none qualify.
    /// </summary>
    public ShipGridSquare GetFreeSquareRandom(Vector2Int[] list, System.Func<ShipGridSquare, bool> additionalTest)
    {
        List<ShipGridSquare> options = new List<ShipGridSquare>();
        foreach (Vector2Int pos in list)
        {
            ShipGridSquare p = GetGridSquare(pos.x, pos.y);
            if (!m_occupiedGridSquares.Contains(p) && additionalTest(p))
            {
                options.Add(p);
            }
        }

        if (options.Count > 0)
        {
            return options[Random.Range(0, options.Count)];
        }
        return null;
    }

    public ShipGridSquare GetFreeSquareRandom(Vector2Int[] list)
    {
        List<ShipGridSquare> options = new List<ShipGridSquare>();
        foreach (Vector2Int pos in list)
        {
            ShipGridSquare p = GetGridSquare(pos.x, pos.y);
            if (!m_occupiedGridSquares.Contains(p))
            {
                options.Add(p);
            }
        }

        if (options.Count > 0)
        {
            return options[Random.Range(0, options.Count)];
        }
        return null;
    }

    /// <summary>
    /// Rounds a ship-local position to the nearest cell centre, the same mapping used by
    /// SetGridStatus.
    /// </summary>
    public ShipGridSquare GetGridSquare(Vector3 localPos)
    {
        int xGrid = Mathf.RoundToInt((localPos.x - m_gridStartPositionShipLocal.x) / m_gridSpaceSize);
        int zGrid = Mathf.RoundToInt((localPos.z - m_gridStartPositionShipLocal.z) / m_gridSpaceSize);
        return GetGridSquare(xGrid, zGrid);
    }

    public ShipGridSquare GetGridSquareEditor(Vector3 localPos)
    {
        int xGrid = Mathf.RoundToInt((localPos.x - m_gridStartPositionShipLocal.x) / m_gridSpaceSize);
        int zGrid = Mathf.RoundToInt((localPos.z - m_gridStartPositionShipLocal.z) / m_gridSpaceSize);
        return GetGridSquareEditor(xGrid, zGrid);
    }

    /// <summary>
    /// Distance is measured in ship-local space to each free square's centre; on ties the earlier
    /// list entry is kept, and null is returned if every square is occupied.
    /// </summary>
    public ShipGridSquare GetFreeSquareNearest(Vector2Int[] list, Vector3 localPos)
    {
        ShipGridSquare nearest = null;
        float minDistance = float.MaxValue;
        foreach (Vector2Int pos in list)
        {
            ShipGridSquare p = GetGridSquare(pos.x, pos.y);
            if (!m_occupiedGridSquares.Contains(p))
            {
                float thisDistance = (localPos - p.m_shipLocalCentrePosition).magnitude;
                if(thisDistance < minDistance)
                {
                    nearest = p;
                    minDistance = thisDistance;
                }
            }
        }
        return nearest;
    }

    /// <summary>
    /// Like GetFreeSquareNearest but only squares whose stored room is the same ShipRoomArea
    /// reference count.
    /// </summary>
    public ShipGridSquare GetFreeSquareNearestMatchRoom(Vector2Int[] list, Vector3 localPos, ShipRoomArea sra)
    {
        ShipGridSquare nearest = null;
        float minDistance = float.MaxValue;
        foreach (Vector2Int pos in list)
        {
            ShipGridSquare p = GetGridSquare(pos.x, pos.y);
            if (p.m_relatedRoom == sra && !m_occupiedGridSquares.Contains(p))
            {
                float thisDistance = (localPos - p.m_shipLocalCentrePosition).magnitude;
                if (thisDistance < minDistance)
                {
                    nearest = p;
                    minDistance = thisDistance;
                }
            }
        }
        return nearest;
    }

    public ShipGridSquare FindRandomFreeAdjacent(ShipGridSquare startingSquare)
    {
        List<ShipGridSquare> options = new List<ShipGridSquare>();
        for (int x = -1; x <= 1; x++)
        {
            for (int z = -1; z <= 1; z++)
            {
                // Skips offsets whose sum is zero: the centre and the diagonals (-1, 1) and (1,
                // -1), leaving six candidates such as (1, 0) and (1, 1).
                if(z + x != 0)
                {
                    ShipGridSquare p = GetGridSquare(startingSquare.m_gridX + x, startingSquare.m_gridZ + z);
                    if (p != null && p.m_accessible && !m_occupiedGridSquares.Contains(p))
                    {
                        options.Add(p);
                    }
                }
            }
        }

        if (options.Count > 0)
        {
            return options[Random.Range(0, options.Count)];
        }
        return null;
    }

    /// <summary>
    /// True when at least two idle targets were counted on the square this frame.
    /// </summary>
    public bool SquareHasDoubleIdle(ShipGridSquare sgs)
    {
        if (m_occupiedGridSquares.Contains(sgs) && m_occupiedIdleCount[sgs] >= 2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A square with one occupant is full unless that occupant is toIgnore; when the count is 1 the
    /// indexer needs toIgnore to have been placed on the grid this frame. Two or more occupants
    /// always make it full.
    /// </summary>
    public bool IsSquareFull(ShipGridSquare sgs, OnBoardTarget toIgnore)
    {
        if (m_occupiedGridSquares.Contains(sgs))
        {
            int count = m_occupiedCount[sgs];
            if(count == 1)
            {
                if(m_occupiedSquaresByTarget[toIgnore] == sgs)
                {
                    return false;
                }
                return true;
            }
            else if(count > 1)
            {
                return true;
            }
        }

        return false;
    }

    public Vector2Int GetSize()
    {
        this.Initialise();
        return new Vector2Int(m_gridLookUp.GetLength(0), m_gridLookUp.GetLength(1));
    }

    /// <summary>
    /// Enemy targets are placed before player targets; both go through SetGridStatus, which adds to
    /// the same tables.
    /// </summary>
    private void Update()
    {
        m_occupiedSquaresByTarget.Clear();
        m_occupiedGridSquares.Clear();
        m_occupiedCount.Clear();
        m_occupiedIdleCount.Clear();

        foreach (OnBoardTarget obt in JalreFen.Singleton<OnBoardTargetManager>.Instance.GetTargetsFor(OnBoardTarget.TargetTeam.EnemyTeam))
        {
            this.SetGridStatus(obt);
        }

        foreach (OnBoardTarget obt in JalreFen.Singleton<OnBoardTargetManager>.Instance.GetTargetsFor(OnBoardTarget.TargetTeam.PlayerTeam))
        {
            this.SetGridStatus(obt);
        }
    }
}
