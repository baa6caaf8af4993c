/*
 * Places a taggable item's UI marker on screen and keeps its displays current. Each late-late
 * update, GetPosition projects the tracked transform through the main camera into UI-camera space,
 * and points behind the camera are folded back toward the front. Tick then pins offscreen or
 * behind targets to a rectangle inset from the screen edge. It also shows the distance from the
 * player ship, the tag progress and the item's label. SetState swaps the centre, edge and fully
 * tagged hierarchies. Scanner pulse and scanner-off calls and the setup call are passed on as
 * events for marker add-ons.
 */
using System;
using JalreFen;
using UnityEngine;

public class TaggableUIMarker : MonoBehaviour, UpdateList.ManualUpdateable {
    [SerializeField]
    private bool m_variesOnEdge;

    [SerializeField]
    private bool m_variesWhenTagged;

    /// <summary>
    /// This is how far inside the screen extents the edge marker stays.
    /// </summary>
    [SerializeField]
    private float m_edgeOffset = 10f;

    [SerializeField]
    private GameObject m_edgeMarkerHierarchy;

    [SerializeField]
    private GameObject m_centreMarkerHierarchy;

    [SerializeField]
    private GameObject m_fullyTaggedHierarchyCentre;

    [SerializeField]
    private GameObject m_fullyTaggedHierarchyEdge;

    [SerializeField]
    private tk2dRadialSprite[] m_progressSprites;

    [SerializeField]
    private TextSetter m_textSetter;

    [SerializeField]
    private TextSetter m_distanceText;

    [SerializeField]
    private GameObject[] m_toggleableHierarchies;

    [SerializeField]
    private SetActiveWrapper m_speakingHierarchy;

    private Transform m_objectToTrack;
    private TaggableItem m_taggableItem;
    private bool m_isPulsing;
    private bool m_isEdge;
    private bool m_isFullyTagged;
    private int m_currentToggleIndex = -1;
    private ProcessedLanguageDataHelpers.ProcessedLanguageFormattedFloat m_distanceDisplayKM;
    private ProcessedLanguageDataHelpers.ProcessedLanguageFormattedInt m_distanceDisplayM;

    public event Action OnPulse;

    public event Action OnScannerOff;

    public event Action OnSetUp;

    private void Start() {
        var formatM = Singleton<LanguageCatalogue>.Instance.GetNamedText("tagmarker_distance_format_m");
        var formatKM = Singleton<LanguageCatalogue>.Instance.GetNamedText("tagmarker_distance_format_km");
        m_distanceDisplayKM = new ProcessedLanguageDataHelpers.ProcessedLanguageFormattedFloat(1, formatKM);
        m_distanceDisplayM = new ProcessedLanguageDataHelpers.ProcessedLanguageFormattedInt("{0:N0}", formatM);
        if (m_speakingHierarchy != null) {
            m_speakingHierarchy.Init(false);
        }
    }

    private void OnDisable() {
        // Passing -1 switches every toggleable hierarchy off, because no index matches it.
        SetHierarchyActive(-1);
        UpdateList.DeregisterLateLateUpdate(this);
    }

    private void OnEnable() {
        UpdateList.RegisterLateLateUpdate(this);
    }

    public void SetHierarchyActive(int index) {
        m_currentToggleIndex = index;
        for (int i = 0; i < m_toggleableHierarchies.Length; i++) {
            m_toggleableHierarchies[i].SetActive(i == index);
        }
    }

    public TaggableItem GetTaggableItem() {
        return m_taggableItem;
    }

    public void DoPulse() {
        if (OnPulse != null) {
            OnPulse();
        }
    }

    public void SetScannerOff() {
        if (OnScannerOff != null) {
            OnScannerOff();
        }
    }

    public void SetUp(Transform objectToTrack, TaggableItem ti) {
        // The marker is re-parented under the shared tag marker hierarchy. OnSetUp is then raised
        // last, so listeners can already read the taggable item.
        transform.parent = Singleton<ContextControl>.Instance.GetTagMarkerHierarchy();
        m_taggableItem = ti;
        m_objectToTrack = objectToTrack;
        if (m_variesWhenTagged) {
            if (m_variesOnEdge && m_fullyTaggedHierarchyEdge != null) {
                m_fullyTaggedHierarchyEdge.SetActive(false);
            }
            m_fullyTaggedHierarchyCentre.SetActive(false);
        }
        if (m_variesOnEdge) {
            m_edgeMarkerHierarchy.SetActive(false);
        }
        if (m_variesOnEdge || m_variesWhenTagged) {
            m_centreMarkerHierarchy.SetActive(true);
        }
        if (OnSetUp != null) {
            OnSetUp();
        }
    }

    private void SetState(bool onEdge, bool fullyTagged) {
        if (m_isEdge != onEdge || m_isFullyTagged != fullyTagged) {
            m_isFullyTagged = fullyTagged;
            m_isEdge = onEdge;
            if (m_variesWhenTagged) {
                if (m_variesOnEdge) {
                    // When both options are on, exactly one of the four hierarchies is active:
                    // centre, edge, tagged centre or tagged edge. The tagged edge hierarchy is
                    // optional.
                    m_fullyTaggedHierarchyCentre.SetActive(fullyTagged && !onEdge);
                    m_centreMarkerHierarchy.SetActive(!fullyTagged && !onEdge);
                    if (m_fullyTaggedHierarchyEdge != null) {
                        m_fullyTaggedHierarchyEdge.SetActive(fullyTagged && onEdge);
                    }
                    m_edgeMarkerHierarchy.SetActive(!fullyTagged && onEdge);
                    return;
                }
                m_fullyTaggedHierarchyCentre.SetActive(fullyTagged);
                m_centreMarkerHierarchy.SetActive(!fullyTagged);
                return;
            }
            if (m_variesOnEdge) {
                m_centreMarkerHierarchy.SetActive(!onEdge);
                m_edgeMarkerHierarchy.SetActive(onEdge);
            }
        }
    }

    public Vector3 GetPosition(out bool isBehind, out float dist) {
        if (m_objectToTrack != null) {
            Camera mainCamera = Singleton<ContextControl>.Instance.GetMainCamera();
            Transform mainCameraTransform = mainCamera.transform;
            Vector3 targetPosition = m_objectToTrack.position;
            // The distance is measured from the player ship, not the camera.
            dist = (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position - targetPosition).magnitude;
            Vector3 position = mainCameraTransform.position;
            Vector3 toTarget = FastVectors.Subtract(targetPosition, in position);
            float facingDot = Vector3.Dot(mainCameraTransform.forward, FastVectors.SafeNormalized(toTarget));
            // A dot product at or below zero means the target is at or behind the camera plane.
            if (facingDot <= 0f) {
                isBehind = true;
                // For example a dot of -1 gives behindAmount = 1 and keeps 25% of y, while a dot of 0
                // keeps all of y.
                float behindAmount = Mathf.Sqrt(Mathf.Clamp01(-facingDot));
                Vector3 localOffset = mainCameraTransform.worldToLocalMatrix.MultiplyVector(toTarget);
                // Squeezing the camera-local height keeps targets behind the camera from being
                // pinned to the top or bottom edge.
                localOffset.y *= 0.25f + (1f - behindAmount) * 0.75f;
                targetPosition = mainCameraTransform.localToWorldMatrix.MultiplyVector(localOffset) + position;
            } else {
                isBehind = false;
            }
            Vector3 screenPoint = mainCamera.WorldToScreenPoint(targetPosition);
            return Singleton<ContextControl>.Instance.GetMainUICamera().ScreenToWorldPoint(screenPoint);
        }
        // Without a tracked object, the marker is reported as behind at the origin, so Tick pins
        // it to an edge.
        dist = 0f;
        isBehind = true;
        return Vector3.zero;
    }

    public void Tick() {
        bool onEdge = false;
        Rect screenExtents = Singleton<ContextControl>.Instance.GetMainUICamera().GetComponent<tk2dCamera>().ScreenExtents;
        float halfWidth = screenExtents.width / 2f - m_edgeOffset;
        float halfHeight = screenExtents.height / 2f - m_edgeOffset;
        bool isBehind = false;
        float distance = 0f;
        Vector3 position = GetPosition(out isBehind, out distance);
        if (m_distanceText != null) {
            if (distance > 1000f) {
                // Tick can run after OnEnable and before Start, so the formatters are also built
                // on demand here.
                if (m_distanceDisplayKM == null) {
                    var formatKM = Singleton<LanguageCatalogue>.Instance.GetNamedText("tagmarker_distance_format_km");
                    m_distanceDisplayKM = new ProcessedLanguageDataHelpers.ProcessedLanguageFormattedFloat(1, formatKM);
                }
                m_distanceDisplayKM.SetValue(distance / 1000f);
                m_distanceText.SetText(m_distanceDisplayKM.GetProcessed());
            } else {
                if (m_distanceDisplayM == null) {
                    var formatM = Singleton<LanguageCatalogue>.Instance.GetNamedText("tagmarker_distance_format_m");
                    m_distanceDisplayM = new ProcessedLanguageDataHelpers.ProcessedLanguageFormattedInt("{0:N0}", formatM);
                }
                m_distanceDisplayM.SetValue(Mathf.RoundToInt(distance));
                m_distanceText.SetText(m_distanceDisplayM.GetProcessed());
            }
        }
        if (isBehind) {
            // A point behind the camera projects mirrored through the screen centre, so negating x
            // and y puts it on the side the target is really on.
            position.y = -position.y;
            position.x = -position.x;
        }
        if (isBehind || position.x > halfWidth || position.y > halfHeight || position.x < -halfWidth || position.y < -halfHeight) {
            // Scales y into a square space, normalises, then pushes the larger axis to 1, which
            // puts the point on the rectangle border in the same direction. On a 16:9 screen, aspect
            // is about 1.78.
            float aspect = halfWidth / halfHeight;
            position.y *= aspect;
            position = FastVectors.UnsafeNormalized(position);
            float largestAxis = Mathf.Max(Mathf.Abs(position.x), Mathf.Abs(position.y));
            FastVectors.MultiplyModify(ref position, 1f / largestAxis);
            position.x *= halfWidth;
            position.y *= halfHeight;
            onEdge = true;
        }
        position.z = 0f;
        transform.position = position;
        tk2dRadialSprite[] progressSprites = m_progressSprites;
        for (int i = 0; i < progressSprites.Length; i++) {
            // The sprites show 1 when there is no progress and 0 when the tag is complete.
            progressSprites[i].SetValue(1f - m_taggableItem.GetProgress());
        }
        SetState(onEdge, m_taggableItem.IsTagComplete());
        if (m_textSetter != null) {
            ProcessedLanguageData.ProcessedString text = m_taggableItem.GetText();
            if (text != null) {
                m_textSetter.SetText(text);
            }
        }
        // Hierarchies are switched only when the item's toggle index changes, not on every frame.
        if (m_currentToggleIndex != m_taggableItem.GetToggleDisplayIndex()) {
            SetHierarchyActive(m_taggableItem.GetToggleDisplayIndex());
        }
        if (m_speakingHierarchy != null) {
            m_speakingHierarchy.SetActiveFast(m_taggableItem.IsSpeaking());
        }
    }
}
