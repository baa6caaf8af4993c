using System.Collections.Generic;
using JalreFen;
using UnityEngine;

/// <summary>
/// Each frame in tagging mode, picks at most one item to progress: the nearest untagged ordinary
/// item within the radius, otherwise the nearest untagged navigation item.
/// </summary>
public class TagManager : MonoBehaviour {
    [SerializeField]
    private float m_uiScreenSizeTagRadius;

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
            float num = 1f;
            // Small UI on screens over 720 px tall widens the radius by 1.5.
            if (Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetSmallUI() && Screen.height > 720) {
                num = 1.5f;
            }
            TaggableItem taggableItem = null;
            float num2 = m_uiScreenSizeTagRadius * num;
            foreach (TaggableItem taggableItem2 in m_activeTaggableItems) {
                if (!taggableItem2.IsTagComplete() && !taggableItem2.IsNavigationTaggable()) {
                    float distanceFromScreenCentre = taggableItem2.GetDistanceFromScreenCentre();
                    if (distanceFromScreenCentre < m_uiScreenSizeTagRadius * num) {
                        if (taggableItem2 == m_currentlyTaggingItem) {
                            // Halving the current item's distance gives it stickiness, so a nearby
                            // rival must be twice as close to take over.
                            distanceFromScreenCentre *= 0.5f;
                        }
                        float num3 = num2;
                        if (distanceFromScreenCentre < num3) {
                            num2 = distanceFromScreenCentre;
                            taggableItem = taggableItem2;
                        }
                    }
                }
            }
            m_currentlyTaggingItem = taggableItem;
            if (m_currentlyTaggingItem == null) {
                TaggableItem taggableItem3 = null;
                float num4 = m_uiScreenSizeTagRadius * num;
                // If a navigation item is already tagged, another must be closer to centre than it
                // to be chosen; with several tagged, the last in the list sets the bound.
                foreach (TaggableItem taggableItem4 in m_activeTaggableItems) {
                    if (taggableItem4.IsNavigationTaggable() && taggableItem4.IsTagComplete()) {
                        num4 = taggableItem4.GetDistanceFromScreenCentre();
                    }
                }
                foreach (TaggableItem taggableItem5 in m_activeTaggableItems) {
                    if (taggableItem5.IsNavigationTaggable() && !taggableItem5.IsTagComplete()) {
                        float distanceFromScreenCentre2 = taggableItem5.GetDistanceFromScreenCentre();
                        if (distanceFromScreenCentre2 < m_uiScreenSizeTagRadius * num && distanceFromScreenCentre2 < num4) {
                            num4 = distanceFromScreenCentre2;
                            taggableItem3 = taggableItem5;
                        }
                    }
                }
                m_currentlyTaggingItem = taggableItem3;
            }
            bool flag = false;
            if (m_currentlyTaggingItem != null) {
                m_currentlyTaggingItem.SetTaggedThisFrame();
                flag = true;
            }
            // Start and stop sounds fire only on transitions.
            if (flag != m_wasTaggingLastFrame) {
                m_wasTaggingLastFrame = flag;
                if (flag) {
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
            if (m_currentlyTaggingItem != null) {
                // Leaving tagging mode resets partial progress on the item being aimed at.
                m_currentlyTaggingItem.ResetTagProgress();
                m_currentlyTaggingItem = null;
            }
        }
    }
}
