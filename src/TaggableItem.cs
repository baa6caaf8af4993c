/*
 * A tag target in the world. It creates its own UI marker, registers with the TagManager while
 * taggable, and builds up tag progress. Each Tick, progress rises toward 1 over m_tagTime seconds
 * when the TagManager called SetTaggedThisFrame, and otherwise falls back toward 0. Reaching 1
 * plays the completion sound and raises OnTagComplete once. Taggability requested while the
 * component is disabled is stored and applied on the next OnEnable.
 */
using System;
using JalreFen;
using UnityEngine;

public class TaggableItem : MonoBehaviour, UpdateList.ManualUpdateable {
    [SerializeField]
    private GameObject m_taggableUIItemPrefab;

    [SerializeField]
    private bool m_initiallyTaggable;

    [SerializeField]
    private Transform m_trackingTransform;

    [SerializeField]
    private float m_tagTime = 0.4f;

    [SerializeField]
    private bool m_isNavigationTaggable;

    private GameObject m_tagMarker;
    private ProcessedLanguageData.ProcessedString m_text;
    /// <summary>
    /// This is false until OnEnable. A SetTaggable(true) call made in Awake, before that point, is
    /// only remembered and takes effect in OnEnable.
    /// </summary>
    private bool m_enabled;
    private bool m_isFullyTagged;
    private bool m_isTaggable;
    private float m_tagAmt;
    private bool m_wasTagged;
    private bool m_isSpeaking;
    /// <summary>
    /// -1 means no toggleable hierarchy; the marker shows none of them.
    /// </summary>
    private int m_toggleDisplayIndex = -1;
    /// <summary>
    /// Records a wish to become taggable that is applied on the next OnEnable.
    /// </summary>
    private bool m_setTaggableOnReEnable;

    private void Awake() {
        if (m_trackingTransform == null) {
            m_trackingTransform = base.transform;
        }
        m_tagMarker = Instantiate(m_taggableUIItemPrefab);
        m_tagMarker.SetActive(false);
        // The marker is created inactive. SetTaggable activates it when the item becomes taggable.
        m_tagMarker.GetComponent<TaggableUIMarker>().SetUp(m_trackingTransform, this);
        if (m_initiallyTaggable) {
            SetTaggable(true);
        }
    }

    public event Action OnTagComplete;

    public void InstantTag() {
        // The guard makes the completion sound and the event fire once per tag, however often this
        // is called.
        if (!m_isFullyTagged) {
            m_tagAmt = 1f;
            m_isFullyTagged = true;
            WingroveAudio.WingroveRoot.Instance.PostEvent("TAGGING_COMPLETE");
            if (OnTagComplete != null) {
                OnTagComplete();
            }
        }
    }

    public void SetIsSpeaking(bool isSpeaking) {
        m_isSpeaking = isSpeaking;
    }

    public GameObject GetInstantiatedUITagMarker() {
        return m_tagMarker;
    }

    public bool IsSpeaking() {
        return m_isSpeaking;
    }

    public bool IsNavigationTaggable() {
        return m_isNavigationTaggable;
    }

    public bool IsTagComplete() {
        return m_isFullyTagged;
    }

    public Transform GetTransform() {
        return m_trackingTransform;
    }

    public bool IsTaggable() {
        return m_isTaggable;
    }

    public int GetToggleDisplayIndex() {
        return m_toggleDisplayIndex;
    }

    public void SetToggleDisplayIndex(int index) {
        m_toggleDisplayIndex = index;
    }

    private void OnDestroy() {
        if (m_isTaggable) {
            SetTaggable(false);
        }
    }

    public ProcessedLanguageData.ProcessedString GetText() {
        return m_text;
    }

    public void SetText(ProcessedLanguageData.ProcessedString text) {
        m_text = text;
    }

    private void OnDisable() {
        UpdateList.DeregisterUpdate(this);
        if (m_isTaggable) {
            SetTaggable(false);
            // Being disabled unregisters the item but remembers that it was taggable, so OnEnable
            // can restore it.
            m_setTaggableOnReEnable = true;
        }
        if (m_isFullyTagged) {
            ClearTag();
        }
        m_enabled = false;
    }

    private void OnEnable() {
        UpdateList.RegisterUpdate(this);
        m_enabled = true;
        if (m_setTaggableOnReEnable) {
            m_setTaggableOnReEnable = false;
            SetTaggable(true);
        }
    }

    public void DoScannerPulse() {
        if (m_isTaggable) {
            m_tagMarker.GetComponent<TaggableUIMarker>().DoPulse();
        }
    }

    public void SetScannerOff() {
        if (m_isTaggable) {
            m_tagMarker.GetComponent<TaggableUIMarker>().SetScannerOff();
        }
    }

    public void SetTaggable(bool taggable) {
        // Any request to turn tagging off also cancels a pending re-enable.
        if (!taggable) {
            m_setTaggableOnReEnable = false;
        }
        if (taggable != m_isTaggable) {
            // While disabled, only the wish is stored; the marker and registration stay as they
            // are.
            if (!m_enabled) {
                m_setTaggableOnReEnable = taggable;
                return;
            }
            m_isTaggable = taggable;
            if (m_tagMarker != null) {
                m_tagMarker.SetActive(m_isTaggable);
            }
            // If ContextControl does not exist, the item is not registered or removed, but the
            // marker is still toggled.
            if (Singleton<ContextControl>.Instance != null) {
                if (m_isTaggable) {
                    Singleton<ContextControl>.Instance.GetTagManager().RegisterTaggableItem(this);
                    return;
                }
                Singleton<ContextControl>.Instance.GetTagManager().RemoveTaggableItem(this);
            }
        }
    }

    public void ClearTag() {
        m_isFullyTagged = false;
        m_tagAmt = 0f;
    }

    public void ResetTagProgress() {
        if (!m_isFullyTagged) {
            m_tagAmt = 0f;
        }
    }

    public void SetTaggedThisFrame() {
        m_wasTagged = true;
    }

    public float GetDistanceFromScreenCentre() {
        // Uses the marker's position vector length. The marker Tick lays out positions around a
        // centre at zero, so this length acts as the distance from the screen centre.
        return m_tagMarker.transform.position.magnitude;
    }

    public void Tick() {
        if (m_wasTagged && !m_isFullyTagged) {
            // With the default m_tagTime of 0.4, progress rises 2.5 per second and completes after
            // 0.4 seconds of steady aiming.
            m_tagAmt += Time.deltaTime * 1f / m_tagTime;
            if (m_tagAmt > 1f) {
                m_tagAmt = 1f;
                m_isFullyTagged = true;
                WingroveAudio.WingroveRoot.Instance.PostEvent("TAGGING_COMPLETE");
                if (OnTagComplete != null) {
                    OnTagComplete();
                }
            }
        }
        if (!m_wasTagged && !m_isFullyTagged) {
            // Without aim, progress drains one unit per second, so a half-filled tag empties in
            // 0.5 seconds.
            m_tagAmt -= Time.deltaTime;
            if (m_tagAmt < 0f) {
                m_tagAmt = 0f;
            }
        }
        // The flag is cleared each Tick, so the TagManager must set it again every frame or
        // progress starts to drain.
        m_wasTagged = false;
    }

    public float GetProgress() {
        return m_tagAmt;
    }
}
