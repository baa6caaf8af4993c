/*
 * Queues ship computer voice lines on a shared top bar queue, building each line once from
 * localized named text and caching it. The public Do methods queue a line only while the hooks are
 * active, and SetComputerSpeechActive removes the queued lines when the hooks are switched off.
 * Update watches the player ship's hyperspace state and, on each change, registers or removes the
 * hyperdrive charge lines so that at most the one matching the current state stays queued. The
 * same cached request object is used to register and to remove a line, so a removal refers to
 * exactly the request that was registered.
 */
using UnityEngine;

public class ShipComputerSpeechHooks : JalreFen.Singleton<ShipComputerSpeechHooks>
{
    [System.Serializable]
    public class ShipComputerSpeech
    {
        [SerializeField, NamedText]
        private string m_namedTextStandard;

        /// <summary>
        /// Rebuilt only when m_namedTextStandard differs from m_namedTextCached, so speaker and
        /// delay take effect only on the call that builds the request; later calls return the
        /// cached object whatever arguments they pass.
        /// </summary>
        private TopBarInfoQueue.TopBarRequest m_requestCached;
        private string m_namedTextCached;

        public TopBarInfoQueue.TopBarRequest GetRequest(TopBarSpeaker speaker, float delay)
        {
            if (m_requestCached == null || m_namedTextCached != m_namedTextStandard)
            {
                // The text is localized and processed when the request is built; the jabber event
                // name and the ship computer voice setting are the same for every line.
                m_requestCached = TopBarInfoQueue.TopBarRequest.Speech(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_namedTextStandard).GetProcessed(), speaker, null, "SHIPCOMPUTER_JABBER", null, JalreFen.Singleton<Jabberer>.Instance.GetShipComputerSetting(), delay, false, false);
                m_namedTextCached = m_namedTextStandard;
            }
            return m_requestCached;
        }
    }

    [SerializeField]
    private ShipComputerSpeech m_subCriticalSpeech;

    [SerializeField]
    private ShipComputerSpeech m_criticalSpeech;

    [SerializeField]
    private ShipComputerSpeech m_oxygenSystemSpeech;

    [SerializeField]
    private ShipComputerSpeech m_gravitySystemSpeech;

    [SerializeField]
    private ShipComputerSpeech m_shieldsSystemSpeech;

    [SerializeField]
    private ShipComputerSpeech m_hyperdriveChargeStartSpeech;

    [SerializeField]
    private ShipComputerSpeech m_hyperdriveChargeCompleteSpeech;

    [SerializeField]
    private ShipComputerSpeech m_boardersSystemSpeech;

    [SerializeField]
    private TopBarSpeaker m_speaker;

    /// <summary>
    /// Holds the previous frame's state so that Update reacts only to changes.
    /// </summary>
    private PlayerShipMotionControl.HyperspaceState m_previousHyperspaceState;
    private bool m_speechHooksActive = true;

    public void SetComputerSpeechActive(bool active)
    {
        if (m_speechHooksActive != active)
        {
            m_speechHooksActive = active;

            // Turning the hooks off removes every queued line, including the hyperdrive ones;
            // turning them back on queues nothing by itself.
            if (!m_speechHooksActive)
            {
                JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_subCriticalSpeech.GetRequest(m_speaker, 3f));
                JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_criticalSpeech.GetRequest(m_speaker, 3f));
                JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_shieldsSystemSpeech.GetRequest(m_speaker, 3f));
                JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_oxygenSystemSpeech.GetRequest(m_speaker, 3f));
                JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_gravitySystemSpeech.GetRequest(m_speaker, 3f));
                JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_boardersSystemSpeech.GetRequest(m_speaker, 3f));
                CancelHyperjumpSpeech();
            }
        }
    }

    public void OnEnable()
    {

    }

    private void OnDisable()
    {

    }

    private void Start()
    {

    }

    private void DoRequest(ShipComputerSpeech scs)
    {
        // While the hooks are inactive, requests are dropped, not held for later.
        if (m_speechHooksActive)
        {
            JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest(scs.GetRequest(m_speaker, 3f));
        }
    }

    public void DoSubCritical()
    {
        DoRequest(m_subCriticalSpeech);
    }

    public void DoCritical()
    {
        DoRequest(m_criticalSpeech);
    }

    public void DoShieldSystem()
    {
        DoRequest(m_shieldsSystemSpeech);
    }

    public void DoOyxgenSystem()
    {
        DoRequest(m_oxygenSystemSpeech);
    }

    public void DoGravitySystem()
    {
        DoRequest(m_gravitySystemSpeech);
    }

    public void DoBoarders()
    {
        DoRequest(m_boardersSystemSpeech);
    }

    public void CancelHyperjumpSpeech()
    {
        JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_hyperdriveChargeStartSpeech.GetRequest(m_speaker, 0.0f));
        JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_hyperdriveChargeCompleteSpeech.GetRequest(m_speaker, 0.0f));
    }

    private void Update()
    {
        PlayerShipMotionControl motionController = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController();
        // The comparison is skipped while inactive, but m_previousHyperspaceState is still updated
        // below, so a change that happened while inactive is not announced later.
        if (m_speechHooksActive && m_previousHyperspaceState != motionController.GetHyperspaceState())
        {
            switch (motionController.GetHyperspaceState())
            {
                case PlayerShipMotionControl.HyperspaceState.Off:
                    JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_hyperdriveChargeStartSpeech.GetRequest(m_speaker, 0.0f));
                    JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_hyperdriveChargeCompleteSpeech.GetRequest(m_speaker, 0.0f));
                    break;
                // Charging queues the start line and drops any completion line; Charged does the
                // reverse.
                case PlayerShipMotionControl.HyperspaceState.Charging:
                    JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest(m_hyperdriveChargeStartSpeech.GetRequest(m_speaker, 0.0f));
                    JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_hyperdriveChargeCompleteSpeech.GetRequest(m_speaker, 0.0f));
                    break;
                case PlayerShipMotionControl.HyperspaceState.Charged:
                    JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_hyperdriveChargeStartSpeech.GetRequest(m_speaker, 0.0f));
                    JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest(m_hyperdriveChargeCompleteSpeech.GetRequest(m_speaker, 0.0f));
                    break;
                // Off and Jumping both clear both hyperdrive lines.
                case PlayerShipMotionControl.HyperspaceState.Jumping:
                    JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_hyperdriveChargeStartSpeech.GetRequest(m_speaker, 0.0f));
                    JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_hyperdriveChargeCompleteSpeech.GetRequest(m_speaker, 0.0f));
                    break;
            }
        }
        m_previousHyperspaceState = motionController.GetHyperspaceState();
    }
}
