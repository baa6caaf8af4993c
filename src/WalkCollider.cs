/*
 * A clickable walkable surface that previews a path for the selected crew character while the
 * pointer hovers or drags over it. When a press is followed by a release on it, it raises
 * OnClickWalk with the world hit position. Hit points are converted into the ship systems' local
 * space before they go to the path preview. m_canWalk gates each action that shows previews or
 * walks. PressDown sets m_isDown and PressUp acts only while it is still set; Release or
 * SetCanWalk(false) clears it.
 */
using UnityEngine;

public class WalkCollider : UISelectable
{
    [SerializeField]
    private NavMeshArea m_navMeshArea;

    public event System.Action<Vector3> OnClickWalk;

    private bool m_isDown = false;
    private bool m_canWalk = false;
    private bool m_isHover = false;

    public NavMeshArea GetNavMeshArea()
    {
        return m_navMeshArea;
    }

    public override void PressDown(InteractionData id)
    {
        if (m_canWalk)
        {
            m_isDown = true;
            SetCursorPos(id);
        }
    }

    public override void Drag(InteractionData id)
    {
        if (m_canWalk)
        {
            base.Drag(id);
            SetCursorPos(id);
        }
    }

    public override void Release()
    {
        m_isDown = false;
    }

    public override void PressUp(InteractionData id)
    {
        if (m_isDown)
        {
            if (m_canWalk)
            {
                // The preview takes positions local to the ship systems, so the world hit point is
                // converted first.
                var locPos = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.InverseTransformPoint(id.m_worldRaycastHitPosition);
                JalreFen.Singleton<ContextControl>.Instance.GetPathPreview().DoFlash(locPos, m_navMeshArea, locPos);
                // Subscribers receive the world position, not the local one passed to the preview.
                OnClickWalk(id.m_worldRaycastHitPosition);
            }
        }
    }

    public override void Hovering(InteractionData id)
    {
        SetCursorPos(id);
    }

    public override void HoverOver(InteractionData id)
    {
        SetCursorPos(id);
    }

    public void SetCanWalk(bool canWalk)
    {
        m_canWalk = canWalk;
        // Disabling walking also drops a pending press and hides any path preview already shown.
        if (!m_canWalk)
        {
            m_isDown = false;
            HoverOff();
        }
    }

    public override void HoverOff()
    {
        // Only hides the previews if SetCursorPos has shown them since the last hover-off.
        if (m_isHover)
        {
            JalreFen.Singleton<ContextControl>.Instance.GetPathPreview().SetShowing(false);
            JalreFen.Singleton<ContextControl>.Instance.GetPathPreviewOther().SetShowing(false);
            m_isHover = false;
        }
    }

    private void SetCursorPos(InteractionData id)
    {
        if (m_canWalk)
        {
            var locPos = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.InverseTransformPoint(id.m_worldRaycastHitPosition);
            JalreFen.Singleton<ContextControl>.Instance.GetPathPreview().SetPath(JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter(), locPos, m_navMeshArea, locPos);
            m_isHover = true;

            // Hides the other path preview so only this surface's preview is visible.
            JalreFen.Singleton<ContextControl>.Instance.GetPathPreviewOther().SetShowing(false);
        }
    }

    public override bool ExcludeFromDirectionalSearches()
    {
        return true;
    }
}
