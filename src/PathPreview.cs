/*
 * Draws a character's predicted walk path as a scrolling line with an end cursor, tinting both
 * when the path ends outside the ship without a space suit. SetPath stores a valid path and target
 * whenever no flash is running; DoFlash starts a 1.2 second flash during which SetPath is ignored
 * and the path is recomputed each frame. LateUpdate rebuilds the line, scrolls its texture and
 * drives the animator's IsShowing and IsFlashing flags. Positions are kept ship-local and
 * converted with the ship systems transform, under which Start parents this object.
 */
using UnityEngine;
using UnityEngine.AI;
using JalreFen;

public class PathPreview : MonoBehaviour
{
    [SerializeField]
    private Animator m_animator = null;
    [SerializeField]
    private LineRenderer m_lineRenderer = null;
    [SerializeField]
    private float m_tileTime;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color m_colorOKWalk;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color m_colorDangerWalk;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color m_cursorColorOK;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color m_cursorColorDanger;
    [SerializeField]
    private Renderer m_endCursorRenderer;
    [SerializeField]
    private GameObject m_endCursorDangerIcon;
    [SerializeField]
    private bool m_ignoreEndCursor;

    /// <summary>
    /// Starts true so the ShowDangerIcon(false) call in Start really deactivates the icon instead
    /// of being skipped by the cache check.
    /// </summary>
    bool m_isDangerIconShowing = true;
    bool m_showingPath = false;
    /// <summary>
    /// Seconds left in the current flash; while positive it blocks SetPath and pauses texture
    /// scrolling, and LateUpdate counts it down.
    /// </summary>
    private float m_flashingTime = 0.0f;
    /// <summary>
    /// Accumulated scroll time, wrapped by m_tileTime when used and never reset.
    /// </summary>
    private float m_offsetTime = 0.0f;
    private Material m_instancedMaterial;
    
    /// <summary>
    /// Target and cursor are ship-local and converted to world space every frame.
    /// </summary>
    Vector3 m_targetPosition;
    Vector3 m_cursorPosition;
    NavMeshArea m_targetPositionNavMeshArea;
    CharacterAvatar m_forCharacter;
    CharacterMovementController.WalkPath m_validWalkPath;
    
    public void SetShowing(bool isShowing)
    {
        m_showingPath = isShowing;
    }

    public void StopFlashing()
    {
        m_flashingTime = 0.0f;
    }

    /// <summary>
    /// Does nothing while flashing. A valid path replaces the stored character, target, area,
    /// cursor and path and shows the preview; an invalid one only hides it, keeping the old stored
    /// values.
    /// </summary>
    public void SetPath(CharacterAvatar forCharacter, Vector3 shipLocalPosition, NavMeshArea navMeshArea, Vector3 cursorShipLocalPosition)
    {
        if (m_flashingTime <= 0.0f)
        {
            var walkPath = forCharacter.GetMovementController().GetWalkPath(shipLocalPosition, navMeshArea);
            if (walkPath.m_isValid)
            {
                m_forCharacter = forCharacter;
                m_targetPosition = shipLocalPosition;
                m_targetPositionNavMeshArea = navMeshArea;
                m_cursorPosition = cursorShipLocalPosition;
                m_validWalkPath = walkPath;
                
                SetShowing(true);
            }
            else
            {
                SetShowing(false);
            }
        }
    }

    /// <summary>
    /// Reachability is tested for the currently selected crew member with the previously stored
    /// area rather than navMeshArea, and only by node count. A path with nodes starts the flash and
    /// takes the new target, area and cursor; m_forCharacter and m_validWalkPath are left as they
    /// were.
    /// </summary>
    public void DoFlash(Vector3 shipLocalPosition, NavMeshArea navMeshArea, Vector3 cursorShipLocalPosition)
    {
        var crities = ContextControl.Instance.GetCurrentlySelectedCrewCharacter();
        var targetWalkPath = crities.GetMovementController().GetWalkPath(shipLocalPosition, m_targetPositionNavMeshArea);
        
        if (targetWalkPath.m_walkPathNodes.Count > 0)
        {
            m_flashingTime = 1.2f;

            m_targetPosition = shipLocalPosition;
            m_targetPositionNavMeshArea = navMeshArea;
            m_cursorPosition = cursorShipLocalPosition;

            m_animator.SetBool("IsFlashing", true);
        }
    }

    void LateUpdate()
    {
        // Runs before the flags are set, so a path judged too short this frame already clears
        // IsShowing.
        PreviewCharacterPathInternal();

        if (m_flashingTime <= 0.0f && m_showingPath)
        {
            m_offsetTime += Time.deltaTime;
            // Example: m_tileTime 2 and m_offsetTime 5 give (5 % 2) / 2 = 0.5; the offset stays in
            // [0, 1) and repeats every m_tileTime seconds.
            var tileOffset = (m_offsetTime % m_tileTime) / m_tileTime;

            m_instancedMaterial.SetTextureOffset("_MainTex", new Vector2(tileOffset, 0.0f));
        }
        if (!m_showingPath && m_flashingTime <= 0)
        {
            ShowDangerIcon(false);
        }
        m_animator.SetBool("IsShowing", m_showingPath && m_validWalkPath != null);
        m_animator.SetBool("IsFlashing", m_flashingTime > 0.0f);

        // Decremented after the flags are written, so the animator sees IsFlashing false one frame
        // after the time runs out.
        if (m_flashingTime > 0.0f)
        {
            m_flashingTime -= Time.deltaTime;
        }
    }

    private void PreviewCharacterPathInternal()
    {
        // Nothing is drawn until SetPath has stored a valid path at least once.
        if (m_forCharacter != null && m_validWalkPath != null)
        {
            // Destination can change during flashing, update walk path.
            if (m_flashingTime > 0.0f)
            {
                // An invalid result keeps the previous path.
                var currentWalkPath = m_forCharacter.GetMovementController().GetWalkPath(m_targetPosition, m_targetPositionNavMeshArea);
                if (currentWalkPath.m_isValid)
                {
                    m_validWalkPath = currentWalkPath;
                }
            }
            
            var characterTransform = m_forCharacter.transform;

            var shipSystemTransform = ContextControl.Instance.GetShipSpawner().GetShipSystems().transform;
            var walkPath = new Vector3[m_validWalkPath.m_simpleWalkPath.Count];
            var isDangerPath = false;
            // Danger depends only on the final node's area: external to the ship while carrying
            // nothing or anything other than a space suit.
            if (m_validWalkPath.m_walkPathNodes[m_validWalkPath.m_walkPathNodes.Count - 1].m_navMeshArea.IsExternalToShip())
            {
                if (m_forCharacter.GetInMissionController().GetCurrentCarriedItem() == null ||
                    m_forCharacter.GetInMissionController().GetCurrentCarriedItem().GetItemCategory() != CarryableItem.CarryableItemCategory.SpaceSuit)
                {
                    isDangerPath = true;
                }
            }
            // Reversed, so index 0 holds the last entry of m_simpleWalkPath, the point compared
            // with the character below; e.g. [a, b, c] becomes [c, b, a] in world space.
            for (int pathIndex = 0; pathIndex < walkPath.Length; pathIndex++)
            {
                int reversePathIndex = walkPath.Length - pathIndex - 1;
                walkPath[pathIndex] = shipSystemTransform.rotation * m_validWalkPath.m_simpleWalkPath[reversePathIndex] + shipSystemTransform.position;
                walkPath[pathIndex] += 0.1f * shipSystemTransform.up;
            }

            // An empty path, or a first point within 0.2 units of the character, hides the preview
            // instead of drawing it.
            if (walkPath.Length > 0 && Vector3.Distance(walkPath[0], characterTransform.position) > 0.2f)
            {
                m_lineRenderer.positionCount = walkPath.Length;
                m_lineRenderer.SetPositions(walkPath);
                if(isDangerPath){
                    m_lineRenderer.startColor = m_colorDangerWalk;
                    m_lineRenderer.endColor = m_colorDangerWalk;
                    if(!m_ignoreEndCursor){
                        // Only RGB comes from the configured colour; the material's current alpha
                        // is kept. Writing sharedMaterial changes every renderer using that
                        // material.
                        Color col = m_endCursorRenderer.sharedMaterial.GetColor("_Color");
                        Color newCol = m_cursorColorDanger;
                        newCol.a = col.a;
                        m_endCursorRenderer.sharedMaterial.SetColor("_Color", newCol);    
                        ShowDangerIcon(true);
                    }
                } else {
                    m_lineRenderer.startColor = m_colorOKWalk;
                    m_lineRenderer.endColor = m_colorOKWalk;
                    if(!m_ignoreEndCursor){
                        Color col = m_endCursorRenderer.sharedMaterial.GetColor("_Color");
                        Color newCol = m_cursorColorOK;
                        newCol.a = col.a;
                        m_endCursorRenderer.sharedMaterial.SetColor("_Color", newCol);
                        ShowDangerIcon(false);
                    }
                }

                // The cursor follows the cursor point and ship rotation only while the line is
                // drawn.
                transform.SetPositionAndRotation(shipSystemTransform.TransformPoint(m_cursorPosition), shipSystemTransform.rotation);
            }
            else
            {
                SetShowing(false);
            }
        }
    }
    void ShowDangerIcon(bool show){
        // Cached to avoid repeated SetActive calls; with m_ignoreEndCursor set this does nothing
        // at all.
        if(m_isDangerIconShowing != show && !m_ignoreEndCursor){
            m_endCursorDangerIcon.SetActive(show);
            m_isDangerIconShowing = show;
        }
    }
    void Start()
    {
        // Reading material gives this renderer its own copy, so offset changes stay local to this
        // line.
        m_instancedMaterial = m_lineRenderer.material;
        transform.parent = ContextControl.Instance.GetShipSpawner().GetShipSystems().transform;
        ShowDangerIcon(false);
    }

    void OnDestroy()
    {
        // The copied material is not freed with the object, so it is destroyed here.
        Destroy(m_instancedMaterial);
    }
}
