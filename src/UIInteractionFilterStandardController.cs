/*
 * Drives gamepad-style navigation over selectables supplied by a filter mask. It tracks one
 * hovered item, one pressed item and one remembered item. Confirm press and release move the
 * hovered item through PressDown and PressUp. The left stick moves hover to a neighbour, chosen by
 * the item's hint or by a screen-space direction search among items seen by the same camera.
 * Highlight pass and block calls, and entering or leaving the stack, give hover out and take it
 * back. The last hovered item can be stored so it returns on the next pass. Mouse events pass
 * through untouched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIInteractionFilterStandardController : UIInteractionFilter
{
    /// <summary>
    /// Source of candidates, default items and membership tests for every search here.
    /// </summary>
    [SerializeField]
    private UIInteractionFilterMask m_filterMask;

    /// <summary>
    /// When set, the hovered item is stored on block or leave, so the next highlight pass can
    /// restore it.
    /// </summary>
    [SerializeField]
    private bool m_rememberLastHover = true;

    /// <summary>
    /// Chooses between the two direction-search strategies in FindInDirection.
    /// </summary>
    [SerializeField]
    private bool m_prioritiseNearer = false;

    /// <summary>
    /// Item pressed by confirm and awaiting release. While it is set, stick navigation is
    /// suspended.
    /// </summary>
    private UISelectable m_downItem;
    private UISelectable m_hoveredItem;
    /// <summary>
    /// Stored only when empty, so the first item saved stays until a highlight pass or entry uses
    /// it up.
    /// </summary>
    private UISelectable m_lastInteractedItem;
    /// <summary>
    /// True while this filter holds highlight. It makes pass and block act once per change.
    /// </summary>
    private bool m_currentHighlightPass = false;

    public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
    {
        switch (buttonEvent.m_buttonPressed)
        {
            case UIInteractionStack.PressedButton.ConfirmButton:
                {
                    // A press moves the hovered item out of hover and into the pressed state,
                    // recording it as m_downItem.
                    if (m_hoveredItem != null &&
                        m_hoveredItem.IsInteractionEnabled() &&
                        buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
                    {
                        m_hoveredItem.HoverOff();
                        m_hoveredItem.PressDown();
                        m_downItem = m_hoveredItem;
                    }

                    // A release without an earlier press does nothing. If the pressed item was
                    // disabled meanwhile, m_downItem stays set until the stick handler clears it.
                    if (m_downItem != null &&
                        m_downItem.IsInteractionEnabled() &&
                        buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
                    {
                        m_hoveredItem = m_downItem;

                        if (m_hoveredItem != null)
                        {
                            m_hoveredItem.HoverOver();
                        }

                        m_downItem.PressUp();
                        m_downItem = null;
                    }
                    // Confirm is consumed and the frame finished even when nothing was hovered or
                    // pressed.
                    return UIInteractionStack.EventResponse.BlockEventFinishFrame;
                }
            case UIInteractionStack.PressedButton.BackButton:
                // Back is swallowed with no action taken.
                return UIInteractionStack.EventResponse.BlockEventFinishFrame;
        }

        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    public override UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
    {
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    public override UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
    {
        switch (axisInput.m_axis)
        {
            case UIInteractionStack.StandardAxis.LeftStick:
                {
                    // A pressed item that lost interaction is dropped so stick navigation can
                    // resume.
                    if (m_downItem != null && m_downItem.IsInteractionEnabled() == false)
                    {
                        m_downItem = null;
                    }

                    // A disabled hovered item is replaced by the mask's default before any move is
                    // tried.
                    if (m_hoveredItem != null && m_hoveredItem.IsInteractionEnabled() == false)
                    {
                        FindBestHover();
                    }

                    if (m_downItem == null)
                    {
                        Vector2 vec = axisInput.m_axisValue;
                        // A move needs both a nonzero analog value and a nonzero digital value. It
                        // happens only when m_axisValueRepeat is set.
                        if (vec.magnitude > 0f && axisInput.m_axisValueDigital.magnitude > 0f)
                        {
                            Vector2 normDir = vec.normalized;

                            if (axisInput.m_axisValueRepeat)
                            {
                                FindInDirection(normDir);
                            }
                        }
                    }

                    // The left stick is always consumed, even when no move happens; other axes
                    // pass through.
                    return UIInteractionStack.EventResponse.BlockEventPass;
                }
        }
        return UIInteractionStack.EventResponse.PassEventThrough;
    }

    private void FindInDirection(Vector2 normDir)
    {
        // A search needs a starting point, so a missing or disabled hover is first replaced by the
        // mask default.
        if (m_hoveredItem == null || m_hoveredItem.IsInteractionEnabled() == false)
        {
            FindBestHover();
        }

        if (m_hoveredItem != null && m_hoveredItem.IsInteractionEnabled())
        {
            // Only items seen by the hovered item's camera are kept, so their screen positions are
            // comparable.
            List<UISelectable> allItems = m_filterMask.GetAllSelectable();

            List<UISelectable> permittedItems = new List<UISelectable>();

            UIInteractionCamera cam = JalreFen.Singleton<UIInteractionStack>.Instance.GetCameraFor(m_hoveredItem);

            {
                foreach (UISelectable allItem in allItems)
                {
                    if (JalreFen.Singleton<UIInteractionStack>.Instance.GetCameraFor(allItem) == cam)
                    {
                        permittedItems.Add(allItem);
                    }
                }
            }

            //Step one, if there is a hint, use it.
            UISelectable hinted = m_hoveredItem.GetHint(normDir);
            // bestItem starts as the current item, so hover stays put when no hint or candidate
            // qualifies. A usable hint skips the search entirely.
            UISelectable bestItem = m_hoveredItem;
            if (hinted != null && hinted.IsInteractionEnabled() && hinted.ExcludeFromDirectionalSearches() == false)
            {
                bestItem = hinted;
            }
            else
            {
                //Otherwise we have to sort out which is closest to us, so sort all on their distance
                //to us.
                //Sorting in that order.
                Vector3 posRef = cam.GetCamera().WorldToScreenPoint(m_hoveredItem.transform.position);
                // posRef is the hovered item's screen position. The item itself is removed so it
                // cannot be picked as its own neighbour.
                permittedItems.Remove(m_hoveredItem);

                // Nearest first. The comparer clamps the distance difference and truncates it to
                // int, so differences under one unit count as equal: distances of 10.4 and 10.9
                // give -0.5, which becomes 0.
                permittedItems.Sort((UISelectable a, UISelectable b) =>
                {
                    Vector3 sidea = cam.GetCamera().WorldToScreenPoint(a.transform.position);
                    Vector3 sideb = cam.GetCamera().WorldToScreenPoint(b.transform.position);

                    float qa = (sidea - posRef).magnitude;
                    float qb = (sideb - posRef).magnitude;

                    return (int)Mathf.Clamp(qa - qb, -1f, 1f);
                });

                //New selection mechanic.
                if (m_prioritiseNearer)
                {
                    //Bias for items that are nearer.
                    float closest = float.MaxValue;
                    // A candidate must be both better aligned than the best so far, starting at a
                    // cosine of 0.5 (within 60 degrees of the stick), and nearer along the stick.
                    // With a best of dot 0.8 and distance 100, an item at 0.9 and 80 replaces it,
                    // but one at 0.7 and 50 does not.
                    float bestDot = 0.5f;

                    foreach (UISelectable permittedItem in permittedItems)
                    {
                        if (permittedItem.ExcludeFromDirectionalSearches() == false)
                        {
                            Vector2 v = (Vector2)(cam.GetCamera().WorldToScreenPoint(permittedItem.transform.position) - posRef);
                            // Both vectors are unit length, so the dot product is the cosine of
                            // the angle between the item's direction and the stick. Screen depth
                            // is dropped by the Vector2 cast.
                            float dot = Vector3.Dot(v.normalized, normDir);
                            // Length of the offset projected onto the stick direction.
                            float toss = v.magnitude * dot;
                            if (toss < closest && dot > bestDot)
                            {
                                bestItem = permittedItem;
                                closest = toss;
                                bestDot = dot;
                            }
                        }
                    }
                }
                else
                {
                    //Bias to items that are in the desired direction.
                    //Find the item that is closest to the desired direction.
                    float bestDot = 0.75f;

                    // The direction strategy starts at a cosine of 0.75 (about 41 degrees).
                    // Because the list is sorted nearest first, a farther item must beat the bar
                    // that each accepted item raises.
                    foreach (UISelectable permittedItem in permittedItems)
                    {
                        if (permittedItem.ExcludeFromDirectionalSearches() == false)
                        {
                            Vector2 v = (Vector2)(cam.GetCamera().WorldToScreenPoint(permittedItem.transform.position) - posRef);
                            float dot = Vector3.Dot(v.normalized, normDir);

                            if (dot > bestDot)
                            {
                                bestItem = permittedItem;
                                // Accepting an item raises the bar to its dot plus 0.125. After an
                                // item at 0.8 the bar is 0.925, so a farther item at 0.9 loses and
                                // one at 0.93 wins.
                                bestDot = dot + 0.125f;

                                // The bar is capped at 0.95 unless the accepted item itself
                                // exceeded it. An item at 0.9 would raise the bar to 1.025, and
                                // the cap keeps any later item above 0.95 able to win.
                                if (bestDot > 0.95f && dot <= 0.95f)
                                {
                                    bestDot = 0.95f;
                                }

                                // An item within about 18 degrees ends the search at once, and
                                // since the list runs nearest first, it is the nearest such item.
                                if(dot > 0.95f)
                                { 
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Hover calls are made only when the target changes.
            if (bestItem != m_hoveredItem)
            {
                m_hoveredItem.HoverOff();
                m_hoveredItem = bestItem;
                m_hoveredItem.HoverOver();
            }
        }
    }

    private void FindBestHover()
    {
        // Can set hover to null when the mask has no default or candidate, leaving nothing
        // highlighted.
        m_hoveredItem = m_filterMask.GetDefaultItem();

        if (m_hoveredItem != null)
        {
            m_hoveredItem.HoverOver();
        }
    }

    public override void OnLeaveInputStack()
    {
        // With the flag cleared, a later entry restores nothing until the next highlight pass.
        m_currentHighlightPass = false;

        if (m_downItem != null)
        {
            // A held item is cancelled with Release rather than PressUp.
            m_downItem.Release();
            m_downItem = null;
        }

        if (m_hoveredItem != null)
        {
            m_hoveredItem.HoverOff();

            // Stored only when nothing is already remembered, so an earlier saved item is kept.
            if (m_lastInteractedItem == null && m_rememberLastHover)
            {
                m_lastInteractedItem = m_hoveredItem;
            }

            m_hoveredItem = null;
        }
    }

    public override void OnEnterInputStack()
    {
        // Restores hover only while this filter holds highlight. A remembered item that no longer
        // matches the mask or is disabled is discarded, and nothing is hovered; there is no
        // fallback to the default.
        if (m_currentHighlightPass)
        {
            if (m_lastInteractedItem != null)
            {
                if (m_filterMask.MatchesFilter(m_lastInteractedItem) && m_lastInteractedItem.IsInteractionEnabled())
                {
                    m_lastInteractedItem.HoverOver();
                    m_hoveredItem = m_lastInteractedItem;
                }

                m_lastInteractedItem = null;
            }
            else
            {
                FindBestHover();
            }
        }
    }

    public override UIInteractionStack.EventResponse SendHighlightPass()
    {
        if (m_currentHighlightPass == false)
        {
            // Only the first pass after a block or leave acts; later passes change nothing.
            m_currentHighlightPass = true;

            if (m_lastInteractedItem != null)
            {
                // The remembered item is used once. If it fails the mask or is disabled, hover
                // stays empty rather than falling back to the default.
                if (m_filterMask.MatchesFilter(m_lastInteractedItem) && m_lastInteractedItem.IsInteractionEnabled())
                {
                    m_lastInteractedItem.HoverOver();
                    m_hoveredItem = m_lastInteractedItem;
                }

                m_lastInteractedItem = null;
            }
            else
            {
                FindBestHover();
            }
        }
        // The pass is reported as blocked whether or not hover changed.
        return UIInteractionStack.EventResponse.BlockEventPass;
    }

    /// <summary>
    /// Lose any currently hovered items and clear the selection.
    /// </summary>
    public override void SendHighlightBlock()
    {
        // Acts only once per held highlight and performs the same teardown as leaving the stack,
        // including cancelling a held press.
        if (m_currentHighlightPass)
        {
            m_currentHighlightPass = false;

            if (m_downItem != null)
            {
                m_downItem.Release();
                m_downItem = null;
            }

            if (m_hoveredItem != null)
            {
                m_hoveredItem.HoverOff();

                // Saved only when enabled and nothing is already remembered, so the next highlight
                // pass can restore it.
                if (m_lastInteractedItem == null && m_rememberLastHover)
                {
                    m_lastInteractedItem = m_hoveredItem;
                }

                m_hoveredItem = null;
            }
        }
    }
}
