/*
 * Base for masks that decide which selectables a controller filter may use. Subclasses supply the
 * membership test, the default item and the full candidate list. The shared part turns a screen
 * position into a pick. It casts a ray through each interaction camera that the stack singleton
 * lists, in that order. It keeps the nearest hit whose collider holds an interaction-enabled
 * selectable passing MatchesFilter. The first camera with any such hit decides the result, even if
 * a later camera has a nearer hit.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UIInteractionFilterMask : MonoBehaviour
{
    public abstract bool MatchesFilter(UISelectable uis);

    public abstract UISelectable GetDefaultItem();

    public abstract List<UISelectable> GetAllSelectable();

    /// <summary>
    /// Reused buffer for each camera's raycast; at most 255 hits per ray are kept and the rest are
    /// dropped by RaycastNonAlloc.
    /// </summary>
    private RaycastHit[] c_raycastHits = new RaycastHit[255];

    /// <summary>
    /// Result of a pick. The offset is the pointer position minus the selectable's screen position,
    /// and the texture coordinate comes from the raycast hit.
    /// </summary>
    public class PointInteraction
    {
        public Collider m_collider;
        public UISelectable m_selectable;
        public Vector2 m_screenPositionOffset;
        public UIInteractionCamera m_fromCamera;
        public Vector3 m_raycastHitWorldPosition;
        public Vector2 m_texCoord;
    }

    private PointInteraction GetColliderList(Vector2 screenPosition)
    {
        PointInteraction bestPI = null;

        List<UIInteractionCamera> cameras = JalreFen.Singleton<UIInteractionStack>.Instance.GetAllCameras();

        foreach(UIInteractionCamera cam in cameras)
        { 
            // The ray has unlimited length and is limited to the camera's layer mask; numHits
            // never exceeds the buffer length.
            int numHits = Physics.RaycastNonAlloc(cam.GetCamera().ScreenPointToRay(screenPosition), c_raycastHits, float.MaxValue, cam.GetLayerMask());

            // Distances are compared only within one camera, since this resets for each camera.
            float closest = float.MaxValue;

            for (int i = 0; i < numHits; ++i)
            {
                // GetComponent looks only on the hit collider's own GameObject, so a selectable on
                // a parent object is not found.
                UISelectable uisItem = c_raycastHits[i].collider.GetComponent<UISelectable>();

                //Find the closest collider that belongs to a selectable, and that matches this filter.
                if (uisItem != null &&
                    c_raycastHits[i].distance < closest &&
                    uisItem.IsInteractionEnabled() &&
                    MatchesFilter(uisItem) == true)
                {
                    // A new result is built each time a nearer match appears; only the last one
                    // survives.
                    PointInteraction pi = new PointInteraction();
                    pi.m_collider = c_raycastHits[i].collider;
                    pi.m_texCoord = c_raycastHits[i].textureCoord;
                    pi.m_selectable = uisItem;

                    Vector3 worldPosToScreen = cam.GetCamera().WorldToScreenPoint(pi.m_selectable.transform.position);
                    // Depth is dropped. A pointer at (400,300) over a selectable whose origin
                    // projects to (380,310) gives an offset of (20,-10).
                    pi.m_screenPositionOffset = screenPosition - new Vector2(worldPosToScreen.x, worldPosToScreen.y);
                    pi.m_fromCamera = cam;
                    pi.m_raycastHitWorldPosition = c_raycastHits[i].point;

                    closest = c_raycastHits[i].distance;
                    bestPI = pi;
                }
            }

            //If this camera still returned something, that's enough. 
            if (bestPI != null)
            {
                // Earlier cameras in the list take precedence over later ones.
                return bestPI;
            }
        }
        // Null when no camera hits a matching, enabled selectable, including when the camera list
        // is empty.
        return null;
    }

    public PointInteraction GetPointInteraction(Vector2 screenPosition)
    { 
        return GetColliderList(screenPosition);
    }
}
