/*
 * Moves the battle station camera between areas and builds the navigation bar that selects them.
 * Refresh creates one button for each unlocked area, and each button's click calls GoToArea.
 * GoToArea starts the DoGoToArea coroutine, which points the camera animator at the area and waits
 * up to 1.5 seconds, or until the transition is skipped. It then marks the area as current and
 * opens its UI screen. The shared flags m_isInTransition, m_isSkippingTransition and
 * m_currentlyTransitioningTo let a second click or the hooked input event cut a running transition
 * short.
 */
using System.Collections;
using System.Collections.Generic;
using JalreFen;
using UnityEngine;

public class BattleStationNavigation : Singleton<BattleStationNavigation>
{
    [SerializeField]
    private GameObject m_activeHierarchy;

    [SerializeField]
    private BattleStationArea[] m_selectableAreas;

    [SerializeField]
    private GameObject[] m_navBarButtonPrefabs;

    [SerializeField]
    private LayoutGrid m_layoutGrid;

    [SerializeField]
    private Animator m_battleStationCameraAnimator;

    [SerializeField]
    private GameObject m_enableWhileTransitioning;

    [SerializeField]
    private UIInteractionFilterHookToEvent m_hookToEvent;

    [SerializeField]
    private SetParameterDegradeOverTime m_ambientAudioRefresh;

    [SerializeField]
    private NavigationBar m_navigationBar;

    [SerializeField]
    private Camera m_uiCamera;

    [SerializeField]
    private GameObject m_howToPlayButton;

    /// <summary>
    /// Set by SkipCurrentTransition and polled by the wait loop in DoGoToArea, which ends early
    /// when it is set.
    /// </summary>
    private bool m_isSkippingTransition;
    private bool m_isInTransition;
    private BattleStationArea m_currentlyTransitioningTo;

    /// <summary>
    /// Null while a transition runs and before any area is reached, so GoToArea treats every area
    /// as different from the current one during that time.
    /// </summary>
    private BattleStationArea m_currentArea;
    /// <summary>
    /// Keyed by area. Only unlocked areas get an entry, and SetAlertForArea needs the area to be a
    /// key here.
    /// </summary>
    private Dictionary<BattleStationArea, GameObject> m_createdNavButtons = new Dictionary<BattleStationArea, GameObject>();

    private Coroutine m_currentCoroutine;

    /// <summary>
    /// Rebuilds all buttons from scratch. Call it again after unlocking an area so that the area
    /// gets a button.
    /// </summary>
    public void Refresh()
    {
        foreach (var bsaShown in m_createdNavButtons)
        {
            // DestroyImmediate removes the old buttons at once, before the new ones are added to
            // the same grid and repositioned.
            DestroyImmediate(bsaShown.Value);
        }

        m_createdNavButtons.Clear();
        int i = 0;

        var areasList = new List<BattleStationArea>();
        foreach (var area in m_selectableAreas)
        {
            if (area.IsUnlocked())
            {
                areasList.Add(area);
            }
        }

        foreach (var area in areasList)
        {
            GameObject newNavButton;

            // Prefab 0 is for the first button, prefab 2 for the last and prefab 1 for the ones
            // between. With one unlocked area only prefab 0 is used. With two areas, prefabs 0 and
            // 2 are used.
            if (i == 0)
            {
                newNavButton = Instantiate(m_navBarButtonPrefabs[0], m_layoutGrid.transform);
            }
            else if (i == areasList.Count-1)
            {
                newNavButton = Instantiate(m_navBarButtonPrefabs[2], m_layoutGrid.transform);
            }
            else
            {
                newNavButton = Instantiate(m_navBarButtonPrefabs[1], m_layoutGrid.transform);
            }

            i++;

            m_createdNavButtons[area] = newNavButton;

            TwoStateButton tsb = newNavButton.GetComponent<TwoStateButton>();
            tsb.SetText(area.GetNamedText());
            // A local copy, so that each click handler calls GoToArea with its own area.
            var area2 = area;
            tsb.OnClick += () => GoToArea(area2);

            SetAlertForArea(area2);
        }
        m_layoutGrid.RepositionChildren();
    }

    private void Awake()
    {
        Refresh();

        // Subscribed after Refresh. The hooked input event cuts the running camera move short.
        m_hookToEvent.OnAction += SkipCurrentTransition;
    }

    public void SkipCurrentTransition()
    {
        m_isSkippingTransition = true;
        // The "Cut" trigger makes the animator jump straight to its target. DoGoToArea clears the
        // trigger before the next move starts.
        m_battleStationCameraAnimator.SetTrigger("Cut");
    }

    public void SetAtNoArea()
    {
        foreach (var bsaShown in m_createdNavButtons)
        {
            SetAlertForArea(bsaShown.Key);
        }

        // After this no area is current, so Update stops refreshing alerts until the next
        // transition finishes.
        m_currentArea = null;
    }

    public void SetHidden(bool isHidden)
    {
        m_uiCamera.enabled = !isHidden;
    }

    public void GoToArea(BattleStationArea area)
    {
        // Every button's alert is refreshed on each call, even if the area does not change.
        foreach (var bsaShown in m_createdNavButtons)
        {
            SetAlertForArea(bsaShown.Key);
        }

        if (m_currentArea != area)
        {
            m_ambientAudioRefresh.Refresh();

            // Clicking the area that is already being flown to skips the rest of the move instead
            // of starting it again.
            if (m_isInTransition && m_currentlyTransitioningTo == area)
            {
                SkipCurrentTransition();
                return;
            }

            if (m_isInTransition)
            {
                // The stopped coroutine never reaches its cleanup. The new coroutine sets all the
                // transition flags again as it starts.
                StopCoroutine(m_currentCoroutine);
            }

            m_currentCoroutine = StartCoroutine(DoGoToArea(area));
        }
    }

    public void SetFocusOnCharacter(bool focus)
    {
        if (focus)
        {
            // Sub-camera 2 is the focused view and 1 is the default view. DoGoToArea also resets
            // the value to 1.
            m_battleStationCameraAnimator.SetInteger("SubCameraIndex", 2);
        }
        else
        {
            m_battleStationCameraAnimator.SetInteger("SubCameraIndex", 1);
        }
    }

    private void SetAlertForArea(BattleStationArea bsa)
    {
        var navButton = m_createdNavButtons[bsa];

        // Minor and Major both show the alert and differ only in the second argument, 0 or 1. An
        // alert type not listed here leaves the button as it was.
        switch (bsa.GetAlert())
        {
            case BattlestationAlertDisplay.AlertType.None:
                navButton.GetComponent<AlertNotificationDisplay>().ShowAlert(false, 0);
                break;

            case BattlestationAlertDisplay.AlertType.Minor:
                navButton.GetComponent<AlertNotificationDisplay>().ShowAlert(true, 0);
                break;

            case BattlestationAlertDisplay.AlertType.Major:
                navButton.GetComponent<AlertNotificationDisplay>().ShowAlert(true, 1);
                break;
        }
    }

    private void Update()
    {
        // Only the current area's alert is checked every frame. The others are refreshed by
        // GoToArea and SetAtNoArea.
        if (m_currentArea != null)
        {
            SetAlertForArea(m_currentArea);
        }
    }

    public void SetCameraIndex(int index, int subIndex)
    {
        m_battleStationCameraAnimator.SetInteger("LocationIndex", index);
        m_battleStationCameraAnimator.SetInteger("SubCameraIndex", subIndex);
    }

    private IEnumerator DoGoToArea(BattleStationArea area)
    {
        m_currentArea = null;
        m_enableWhileTransitioning.SetActive(true);

        m_currentlyTransitioningTo = area;
        m_navigationBar.SetCurrentHowToPlayJumpRef(area.GetHowToPlayRef(), area.GetNamedText());

        m_isSkippingTransition = false;
        m_isInTransition = true;
        UIScreenManager.Instance.ShowNoScreen();

        // Looks the button up with TryGetValue, because locked areas in m_selectableAreas have no
        // button.
        foreach (var bsa in m_selectableAreas)
        {
            GameObject shownButton = null;
            m_createdNavButtons.TryGetValue(bsa, out shownButton);

            if (shownButton != null)
            {
                TwoStateButton tsb = shownButton.GetComponent<TwoStateButton>();
                tsb.SetHighlighted(bsa == area);
                tsb.SetIsDefault(bsa == area);
            }
        }

        m_battleStationCameraAnimator.SetInteger("SubCameraIndex", 1);
        // Clears any "Cut" left over from an earlier skip, so the new move is not cut at once.
        m_battleStationCameraAnimator.ResetTrigger("Cut");
        m_battleStationCameraAnimator.SetInteger("LocationIndex", area.GetTargetCameraIndex());

        //wait 1.5 seconds before calling it a day
        float tmp = 0;
        // The wait always lasts at least one frame. With a frame time of 0.02 s it loops about 76
        // times, until the total is over 1.5 s, unless a skip comes first.
        do
        {
            yield return null;
            tmp += Time.deltaTime;
        } while (tmp <= 1.5f && !m_isSkippingTransition);

        m_isInTransition = false;
        m_enableWhileTransitioning.SetActive(false);
        m_isSkippingTransition = false;
        m_currentlyTransitioningTo = null;
        m_currentArea = area;
        
        // The area's screen opens only after the move has finished or been skipped.
        UIScreenManager.Instance.ShowScreen(area.GetScreen());
    }
}
