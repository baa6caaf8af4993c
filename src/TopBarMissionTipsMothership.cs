/*
 * Drives the mothership mission's top-bar hints. Each tip pairs a top-bar queue request with a
 * condition, and each frame decides whether that request should be registered with the shared
 * queue. A tip's on-screen time is counted per mission and added to campaign save data on disable.
 * The saved lifetime total is read back on enable, and a tip whose lifetime total has reached 90
 * seconds is not queued again. Start builds the tips from shield-power conditions, and Update
 * gives each tip a full check only every fourth frame, staggered across tips, with a time-only
 * tick in between.
 */
using System.Collections.Generic;
using UnityEngine;

public class TopBarMissionTipsMothership : MonoBehaviour
{
    [SerializeField]
    private ShipShieldRechargeMothership m_shield;

    /// <summary>
    /// One hint: its visibility condition, an optional getter for an extra object to point at, and
    /// the request it registers with or removes from the TopBarInfoQueue singleton.
    /// m_isCurrentlyQueued records whether that request is registered.
    /// </summary>
    public class TopBarMissionTip
    {
        private System.Func<bool> m_shouldShowEvalFunc;
        private System.Func<GameObject> m_getAdditionalPointerObject;
        private HintArrowPointerManager.PointerHint m_pointerHint = new HintArrowPointerManager.PointerHint(null);
        public string m_identifier;
        public float m_secondsShownForThisMission;
        public float m_secondsShownForEver;
        public bool m_isCurrentlyQueued;
        public TopBarInfoQueue.TopBarRequest m_request;
        private GameObject m_pointerObject = null;

        public TopBarMissionTip(System.Func<bool> evalFunc, System.Func<GameObject> objectGetFunc, string id, TopBarInfoQueue.TopBarRequest req)
        {
            m_request = req;
            m_shouldShowEvalFunc = evalFunc;
            m_identifier = id;
            m_getAdditionalPointerObject = objectGetFunc;

            // The tip's own pointer hint is attached to the request here, and Update later
            // retargets it at whatever object the optional getter returns.
            m_request.AddPointerHint(m_pointerHint);
        }

        public void SetSecondsShownForEver(float amt) 
        {
            m_secondsShownForEver = amt;
        }

        public float GetSecondsShownFor()
        {
            return m_secondsShownForThisMission;
        }

        /// <summary>
        /// Only counts on-screen time; queueing and pointer changes wait for the next full Update.
        /// </summary>
        public void LiteUpdate(bool currentlyShown)
        {
            if (currentlyShown)
            {
                m_secondsShownForThisMission += Time.deltaTime;
            }
        }

        public void Remove() 
        {
            if (m_isCurrentlyQueued)
            {
                JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_request);
                m_isCurrentlyQueued = false;
            }
        }

        public void Update(bool currentlyShown)
        {
            if (currentlyShown)
            {
                m_secondsShownForThisMission += Time.deltaTime;
            }

            if (!m_isCurrentlyQueued)
            {
                // A tip is queued only while it has been on screen under 30 seconds this mission
                // and under 90 seconds in total, and its condition holds. The lifetime total is
                // not checked again once the tip is queued.
                if (m_secondsShownForThisMission < 30f && m_secondsShownForEver < 90f && m_shouldShowEvalFunc())
                {
                    JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest(m_request);
                    m_isCurrentlyQueued = true;
                }
            }
            else
            {
                // A queued tip leaves the queue after more than 30 seconds on screen this mission,
                // or as soon as its condition turns false.
                if (m_secondsShownForThisMission > 30f || !m_shouldShowEvalFunc())
                {
                    JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_request);
                    m_isCurrentlyQueued = false;
                }
            }

            // While queued, the extra pointer target is refreshed on each full update. A null from
            // the getter is stored as it is.
            if (m_isCurrentlyQueued && m_getAdditionalPointerObject != null)
            {
                GameObject newObj = m_getAdditionalPointerObject();
                m_pointerHint.m_pointerPointAt = newObj;
            }
        }
    }

    private List<TopBarMissionTip> m_allMissionTips = new List<TopBarMissionTip>();

    /// <summary>
    /// Reads lifetime totals into the tips; Start calls this again after creating them, since the
    /// list is empty on the first enable.
    /// </summary>
    void OnEnable()
    {
        SaveData data = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();
        foreach (TopBarMissionTip tip in m_allMissionTips) 
        {
            tip.SetSecondsShownForEver(data.GetTimeHintShownFor(tip.m_identifier));
        }
    }

    /// <summary>
    /// Adds this mission's on-screen seconds under each tip's identifier, then withdraws any queued
    /// requests so none stay in the top bar. The save step is skipped when the SaveTypeAccess
    /// singleton is gone.
    /// </summary>
    void OnDisable()
    {
        if (JalreFen.Singleton<SaveTypeAccess>.Instance != null) {
            SaveData data = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();
            foreach (TopBarMissionTip tip in m_allMissionTips)
            {
                data.AddTimeHintShownFor(tip.m_identifier, tip.m_secondsShownForThisMission);
            }
        }

        foreach (TopBarMissionTip tip in m_allMissionTips) 
        {
            tip.Remove();
        }
    }

    private void CreateHint(System.Func<bool> evalFunc, string langText, params string[] pointerHints)
    {
        CreateHint(evalFunc, null, langText, pointerHints);
    }

    private void CreateHintMultiControl(System.Func<bool> evalFunc, string langText, string langTextController, params string[] pointerHints)
    {
        CreateHintMultiControl(evalFunc, null, langText, langTextController, pointerHints);
    }

    /// <summary>
    /// Builds an alert request from the localized text and wraps it in a tip whose identifier is
    /// the text key, so that key is also the save-data key for shown time. The controller variant
    /// below differs only in passing a second localized text.
    /// </summary>
    private void CreateHint(System.Func<bool> evalFunc, System.Func<GameObject> objectFunc, string langText, params string[] pointerHints)
    {
        TopBarInfoQueue.TopBarRequest req = TopBarInfoQueue.TopBarRequest.Alert(
            JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(langText).GetProcessed(),
            null,
            null, 5f, 10f, 10f, 10);

        foreach (string pointerHint in pointerHints) 
        {
            // A hint name ending in "#" expands to 14 hints, with every "#" replaced by 0 to 13.
            // For example, "slot#" gives "slot0" through "slot13".
            if (pointerHint.EndsWith("#")) 
            {
                for (int i = 0; i < 14; ++i)
                {
                    string hint = pointerHint.Replace("#", i.ToString());
                    req.AddPointerHint(new HintArrowPointerManager.PointerHint(hint));
                }
            }
            else
            {
                req.AddPointerHint(new HintArrowPointerManager.PointerHint(pointerHint));
            }
        }

        TopBarMissionTip tip = new TopBarMissionTip(evalFunc, objectFunc, langText, req);
        m_allMissionTips.Add(tip);
    }

    private void CreateHintMultiControl(System.Func<bool> evalFunc, System.Func<GameObject> objectFunc, string langText, string langTextController, params string[] pointerHints)
    {
        TopBarInfoQueue.TopBarRequest req = TopBarInfoQueue.TopBarRequest.Alert(
            JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(langText).GetProcessed(),
            JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(langTextController).GetProcessed(),
            null, 5f, 10f, 10f, 10);

        foreach (string pointerHint in pointerHints)
        {
            if (pointerHint.EndsWith("#"))
            {
                for (int i = 0; i < 14; ++i)
                {
                    string hint = pointerHint.Replace("#", i.ToString());
                    req.AddPointerHint(new HintArrowPointerManager.PointerHint(hint));
                }
            }
            else
            {
                req.AddPointerHint(new HintArrowPointerManager.PointerHint(pointerHint));
            }
        }

        TopBarMissionTip tip = new TopBarMissionTip(evalFunc, objectFunc, langText, req);
        m_allMissionTips.Add(tip);
    }

    /// <summary>
    /// Returns true at the first crew member whose carried item has the given category. Crew
    /// carrying nothing are skipped.
    /// </summary>
    bool IsAnyCrewCarrying(CarryableItem.CarryableItemCategory itemType)
    {
        foreach (CharacterAvatar crew in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
        {
            if (crew.GetInMissionController().GetCurrentCarriedItem() != null && crew.GetInMissionController().GetCurrentCarriedItem().GetItemCategory() == itemType)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The first two hints show while the shield is powered and the third while it is unpowered.
    /// </summary>
    void Start()
    {
        CreateHint(() => m_shield.IsPowered(), "topbarhint_mothership_first_stage");
        CreateHint(() => m_shield.IsPowered(), "topbarhint_mothership_first_stage_part2");
        CreateHint(() => !m_shield.IsPowered(), "topbarhint_mothership_second_stage");
        OnEnable();

        if (Application.isEditor) {
            List<string> listedIds = new List<string>();
            foreach (TopBarMissionTip tips in m_allMissionTips) 
            {
                listedIds.Add(tips.m_identifier);
            }
        }
    }

    private ShipSystems m_shipSystems;
    private bool m_isDisabled = false;
    private int m_frameCtr = 0;

    void Update()
    {
        if (m_isDisabled)
        {
            return;
        }

        // While the system data blocks hints, every queued request is withdrawn each frame and no
        // time is counted.
        if (JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().BlockHints())
        {
            foreach (TopBarMissionTip tip in m_allMissionTips)
            {
                tip.Remove();
            }
        }
        else
        {
            ++m_frameCtr;
            int start = m_frameCtr;
            int baseVal = 4;

            TopBarInfoQueue.TopBarRequest currentTopRequest = JalreFen.Singleton<TopBarInfoQueue>.Instance.GetCurrentlyShownRequest();

            foreach (TopBarMissionTip tip in m_allMissionTips)
            {
                // Tip i gets a full Update when the frame counter plus i is a multiple of 4. With
                // three tips at counter 6, only tip 2 (6+2=8) is fully updated, and at counter 5
                // none is. The other tips still count on-screen time, since being shown means
                // being the queue's current request.
                if (start % baseVal == 0)
                {
                    tip.Update((tip.m_request == currentTopRequest));
                }
                else
                {
                    tip.LiteUpdate((tip.m_request == currentTopRequest));
                }

                ++start;
            }
        }
    }
}
