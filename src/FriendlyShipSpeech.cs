/*
 * Gives a friendly ship a callsign, a generated crew portrait and a voice for top-bar speech.
 * Setup happens lazily on the first call to GetCallsign, DoSpeech, GetName or GetTexture.
 * SetSquadranLeader therefore has to be called before any of these to change the name. The first
 * part of the callsign comes from a static index shared by every instance. The portrait texture is
 * put in use during setup and released in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

public class FriendlyShipSpeech : TopBarSpeaker
{
    [SerializeField][NamedText]private string[] m_callsignPartA;
    [SerializeField][NamedText]private string[] m_callsignPartB;

    [SerializeField]private bool m_doOverrideName;
    [SerializeField][NamedText]private string m_overrideName;

    [SerializeField]public CrewEquipmentCatalogueItem[] m_validHeadGear;
    [SerializeField]public CrewEquipmentCatalogueItem[] m_validClothing;

    [SerializeField]private bool m_overrideJabber;
    [SerializeField]private string[] m_overrideJabbers;
    [SerializeField]private string[] m_overrideJabbersFemale;
    [SerializeField]private JabberSpeechSetting m_speechSetting;

    [SerializeField]private bool m_seedAppearanceFromCallsign;

    private bool m_initialised;
    private bool m_squadronLeader;

    private CrewMemberData m_crewData;
    private JalreFen.TexturePool.ActiveTexture m_activeTexture;
    private ProcessedLanguageData.ProcessedString m_callsign;
    private ProcessedLanguageData.ProcessedString m_fullName;
    private string m_jabber;
    /// <summary>
    /// Shared across instances, so ships created one after another step through the first-part list
    /// instead of each picking it at random.
    /// </summary>
    private static int s_callsignIndexA = 0;

    public void SetSquadranLeader(bool squadronLeader)
    {
        m_squadronLeader = squadronLeader;
    }

    private void Init()
    {
        if (!m_initialised)
        {
            m_initialised = true;
            // An override name is used for both the callsign and the full name and skips random
            // selection. In that case no seeded appearance is made.
            if (m_doOverrideName)
            {
                m_callsign = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_overrideName).GetProcessed();
                m_fullName = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_overrideName).GetProcessed();
            }
            else
            {
                int callsignIndexA = s_callsignIndexA;
                // Random.Range with ints excludes its upper bound, so the index steps by 1 or 2
                // and wraps with one subtraction. Example: with 10 entries, 9 plus 2 gives 1.
                s_callsignIndexA += UnityEngine.Random.Range(1, 3);
                if (s_callsignIndexA >= m_callsignPartA.Length)
                {
                    s_callsignIndexA -= m_callsignPartA.Length;
                }
                int callsignIndexB = UnityEngine.Random.Range(0, m_callsignPartB.Length);
                m_callsign = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("util_formatting_0_whitespace_1").GetProcessed(new ProcessedLanguageData.ProcessedString[]{
                    JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_callsignPartA[callsignIndexA]).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_callsignPartB[callsignIndexB]).GetProcessed()
                });

                string languageString = "speech_friendly_fighter_squad_member_format";
                if (m_squadronLeader) { languageString = "speech_friendly_fighter_squad_leader_format"; }

                // The full name wraps the callsign in a member format or a leader format, chosen
                // by the squadron leader flag.
                m_fullName = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(languageString).GetProcessed(new ProcessedLanguageData.ProcessedString[]{
                    m_callsign
                });


                if (m_seedAppearanceFromCallsign)
                {
                    // The seed combines both indices. Example: A at 3 and B at 2 give 3 + 2 * 40 =
                    // 83, so ships with the same callsign get the same seed.
                    m_crewData = new CrewMemberData(callsignIndexA + (callsignIndexB * 40));
                }
            }

            // Without a seeded appearance, including whenever an override name is used, a random
            // passenger's data is taken instead.
            if (m_crewData == null)
            {
                m_crewData = JalreFen.Singleton<PassengerSpawner>.Instance.GetRandomPassengerData(1)[0];
            }

            if (m_overrideJabber)
            {
                // Model index 0 picks from the first jabber list; any other model index picks from
                // the female list.
                m_jabber = m_crewData.GetAppearance().GetModelType().GetModelIndex() == 0 ? m_overrideJabbers[UnityEngine.Random.Range(0, m_overrideJabbers.Length)] : m_overrideJabbersFemale[UnityEngine.Random.Range(0, m_overrideJabbersFemale.Length)];
            }

            // Head gear and clothing are randomised even for a seeded crew member, so the same
            // callsign can wear different outfits.
            CrewEquipmentCatalogueItem headGear = m_validHeadGear[UnityEngine.Random.Range(0, m_validHeadGear.Length)];
            m_crewData.GetEquipment().SetItem(headGear, UnityEngine.Random.Range(0, headGear.GetNumberOfVariants()));
            CrewEquipmentCatalogueItem clothing = m_validClothing[UnityEngine.Random.Range(0, m_validClothing.Length)];
            m_crewData.GetEquipment().SetItem(clothing, UnityEngine.Random.Range(0, clothing.GetNumberOfVariants()));

            // The portrait texture is fetched after the equipment has been set. It stays in use
            // until OnDestroy releases it.
            m_activeTexture = m_crewData.GetPortraitPictureTexture();
            m_activeTexture.Use();
        }
    }

    public ProcessedLanguageData.ProcessedString GetCallsign()
    {
        Init();
        return m_callsign;
    }

    public TopBarInfoQueue.TopBarRequest DoSpeech(ProcessedLanguageData.ProcessedString text, float delay = 0.0f, float expiryTime = 10f)
    {
        Init();
        // When the override is on, the jabber event and speech setting come from it. Otherwise
        // they come from the crew appearance and the Jabberer's standard external setting.
        TopBarInfoQueue.TopBarRequest request = TopBarInfoQueue.TopBarRequest.Speech(
            text,
            this,
            "SPEECH_SHIP_EXTERNAL_START",
            m_overrideJabber ? m_jabber : m_crewData.GetAppearance().GetJabberEvent(),
            "SPEECH_SHIP_EXTERNAL_STOP",
            m_overrideJabber ? m_speechSetting : JalreFen.Singleton<Jabberer>.Instance.GetStandardExternalSetting(),
            delay,
            false,
            false);

        // The request is registered with priority 50, expires after the given time, and is not
        // shown again if interrupted. It is returned to the caller after registering.
        request.m_priority = 50;
        request.m_expiryTime = expiryTime;
        request.m_dontReshowIfInterrupted = true;
        JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest(request);

        return request;
    }

    public override ProcessedLanguageData.ProcessedString GetName()
    {
        Init();
        return m_fullName;
    }

    public override Texture GetTexture()
    {
        Init();
        return m_activeTexture.GetTexture();
    }

    public override bool IsFriendly()
    {
        return true;
    }

    /// <summary>
    /// Only a ship that has run Init holds a texture.
    /// </summary>
    private void OnDestroy()
    {
        if (m_activeTexture != null)
        {
            m_activeTexture.StopUse();
            m_activeTexture = null;
        }
    }
}
