/*
 * Each frame in tagging mode, picks the registered taggable item closest to the screen centre
 * within a radius and marks it as being tagged this frame. TaggableItem.Tick then turns that mark
 * into progress. Ordinary items are preferred, and navigation items are considered only when no
 * ordinary item qualifies. Start and stop sounds play when tagging begins or ends. Leaving tagging
 * mode stops the sound and resets the partial progress of the last item.
 */
using System.Collections.Generic;
using JalreFen;
using UnityEngine;

public class TagManager : MonoBehaviour {
    [SerializeField]
    private float m_uiScreenSizeTagRadius;

    /// <summary>
    /// Items enter and leave this list through TaggableItem.SetTaggable.
    /// </summary>
    private List<TaggableItem> m_activeTaggableItems = new List<TaggableItem>();
    private TaggableItem m_currentlyTaggingItem;
    private bool m_isInTaggingMode;
    private bool m_wasTaggingLastFrame;

    public void RegisterTaggableItem(TaggableItem ti) {
        m_activeTaggableItems.Add(ti);
    }

    public void RemoveTaggableItem(TaggableItem ti) {
        m_activeTaggableItems.Remove(ti);
    }

    public bool IsInTaggingMode() {
        return m_isInTaggingMode;
    }

    public void SetTaggingMode(bool taggingMode) {
        m_isInTaggingMode = taggingMode;
    }

    private void Update() {
        if (m_isInTaggingMode) {
            float radiusScale = 1f;
            // With the small UI setting on and a screen taller than 720 pixels, the tag radius
            // grows by half.
            if (Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetSmallUI() && Screen.height > 720) {
                radiusScale = 1.5f;
            }
            TaggableItem bestItem = null;
            float bestDistance = m_uiScreenSizeTagRadius * radiusScale;
            foreach (TaggableItem candidate in m_activeTaggableItems) {
                if (!candidate.IsTagComplete() && !candidate.IsNavigationTaggable()) {
                    float distanceFromScreenCentre = candidate.GetDistanceFromScreenCentre();
                    if (distanceFromScreenCentre < m_uiScreenSizeTagRadius * radiusScale) {
                        if (candidate == m_currentlyTaggingItem) {
                            // Halving the current item's distance keeps the selection from
                            // jumping. With a radius of 100, a current item at 60 counts as 30, so
                            // a new item must lie under 30 to take over.
                            distanceFromScreenCentre *= 0.5f;
                        }
                        float bestSoFar = bestDistance;
                        if (distanceFromScreenCentre < bestSoFar) {
                            bestDistance = distanceFromScreenCentre;
                            bestItem = candidate;
                        }
                    }
                }
            }
            m_currentlyTaggingItem = bestItem;
            // Navigation items are considered only when no incomplete ordinary item is inside the
            // radius.
            if (m_currentlyTaggingItem == null) {
                TaggableItem bestNavItem = null;
                float bestNavDistance = m_uiScreenSizeTagRadius * radiusScale;
                foreach (TaggableItem navItem in m_activeTaggableItems) {
                    // When a navigation item is already tagged, its distance becomes the bar to
                    // beat. A new navigation item must then lie closer to the centre than it. If
                    // several are tagged, the last one in the list sets the bar.
                    if (navItem.IsNavigationTaggable() && navItem.IsTagComplete()) {
                        bestNavDistance = navItem.GetDistanceFromScreenCentre();
                    }
                }
                foreach (TaggableItem navCandidate in m_activeTaggableItems) {
                    if (navCandidate.IsNavigationTaggable() && !navCandidate.IsTagComplete()) {
                        float navDistance = navCandidate.GetDistanceFromScreenCentre();
                        if (navDistance < m_uiScreenSizeTagRadius * radiusScale && navDistance < bestNavDistance) {
                            bestNavDistance = navDistance;
                            bestNavItem = navCandidate;
                        }
                    }
                }
                m_currentlyTaggingItem = bestNavItem;
            }
            bool isTagging = false;
            if (m_currentlyTaggingItem != null) {
                m_currentlyTaggingItem.SetTaggedThisFrame();
                isTagging = true;
            }
            // Sounds play only on a change between tagging and not tagging, not on every frame.
            if (isTagging != m_wasTaggingLastFrame) {
                m_wasTaggingLastFrame = isTagging;
                if (isTagging) {
                    WingroveAudio.WingroveRoot.Instance.PostEvent("TAGGING_START");
                    return;
                }
                WingroveAudio.WingroveRoot.Instance.PostEvent("TAGGING_STOP");
                return;
            }
        } else {
            if (m_wasTaggingLastFrame) {
                WingroveAudio.WingroveRoot.Instance.PostEvent("TAGGING_STOP");
                m_wasTaggingLastFrame = false;
            }
            // Only unfinished progress is reset; a completed tag stays.
            if (m_currentlyTaggingItem != null) {
                m_currentlyTaggingItem.ResetTagProgress();
                m_currentlyTaggingItem = null;
            }
        }
    }
}
