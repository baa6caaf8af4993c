/*
 * Speaker sources for top-bar messages. Each supplies a localized name, a portrait texture and
 * whether it is friendly, and may react when its speech starts and finishes. The variants differ
 * in where these come from: serialized text and texture, a taggable item, crew data built from an
 * appearance asset with a pooled portrait, or an enemy champion's data. Pooled portraits are
 * marked used on first request and released in OnDestroy, so each component holds at most one use.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TopBarSpeaker : MonoBehaviour
{
    public abstract ProcessedLanguageData.ProcessedString GetName();
    public abstract Texture GetTexture();

    public abstract bool IsFriendly();

    /// <summary>
    /// The start and finish hooks do nothing by default; subclasses that mark something as speaking
    /// override them.
    /// </summary>
    public virtual void SetSpeechStart() 
    {}

    public virtual void SetSpeechFinish()
    {}
}

public class TopBarSpeakerStandard : TopBarSpeaker
{
    [SerializeField]
    [NamedText]
    private string m_nameText;
    [SerializeField]
    private Texture2D m_texture;
    [SerializeField]
    private bool m_isFriendly;

    /// <summary>
    /// The name is looked up in the catalogue on every call, not cached.
    /// </summary>
    public override ProcessedLanguageData.ProcessedString GetName()
    {
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_nameText).GetProcessed();
    }

    public override Texture GetTexture()
    {
        return m_texture;
    }

    public override bool IsFriendly()
    {
        return m_isFriendly;
    }
}

public class TopBarSpeakerTaggableGeneric : TopBarSpeaker
{
    [SerializeField]
    private TaggableItem m_taggableItem;
    [SerializeField]
    private bool m_isFriendly;
    [SerializeField]
    private Texture2D m_icon;
    [SerializeField]
    [NamedText]
    private string m_name;

    public override ProcessedLanguageData.ProcessedString GetName()
    {
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_name).GetProcessed();
    }

    public override Texture GetTexture()
    {
        return m_icon;
    }

    public override bool IsFriendly()
    {
        return m_isFriendly;
    }

    /// <summary>
    /// Forwards the speech state to the referenced TaggableItem.
    /// </summary>
    public override void SetSpeechStart() 
    {
        m_taggableItem.SetIsSpeaking(true);
    }

    public override void SetSpeechFinish() 
    {
        m_taggableItem.SetIsSpeaking(false);
    }
}

public class TopBarSpeakerGenericCharacter : TopBarSpeaker
{
    [SerializeField]
    private CrewMemberDataScriptableObject m_appearance;
    [SerializeField]
    private TaggableItem m_tagMarker;
    [SerializeField]
    private bool m_isFriendly;

    private CrewMemberData m_crewData;
    JalreFen.TexturePool.ActiveTexture m_activeTexture = null;

    /// <summary>
    /// Built on first use with the "Passenger" crew role and the serialized appearance, then reused
    /// for both the name and the portrait.
    /// </summary>
    private CrewMemberData GetCrewData()
    {
        if (m_crewData == null)
        {
            m_crewData = new CrewMemberData(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole("Passenger"), m_appearance);
        }

        return m_crewData;
    }

    public override ProcessedLanguageData.ProcessedString GetName()
    {
        return GetCrewData().GetFullName();
    }

    private void OnDestroy() {
        if (m_activeTexture != null)
        {
            m_activeTexture.StopUse();
            m_activeTexture = null;
        }
    }

    /// <summary>
    /// The first call takes a portrait from the pool and calls Use on it. Later calls return the
    /// same texture until OnDestroy calls StopUse.
    /// </summary>
    public override Texture GetTexture()
    {
        if (m_activeTexture == null) {
            m_activeTexture = GetCrewData().GetPortraitPictureTexture();
            m_activeTexture.Use();
        }

        return m_activeTexture.GetTexture();
    }

    public override bool IsFriendly()
    {
        // Returns the serialized flag.
        return m_isFriendly;
    }

    public override void SetSpeechStart()
    {
        m_tagMarker.SetIsSpeaking(true);
    }

    public override void SetSpeechFinish()
    {
        m_tagMarker.SetIsSpeaking(false);
    }
}

public class TopBarSpeakerCharacterWithName : TopBarSpeaker
{
    [SerializeField]
    private CrewMemberDataScriptableObject m_appearance;
    [SerializeField]
    [NamedText]
    private string m_fullName;

    private ProcessedLanguageData.ProcessedString m_cachedText;
    private CrewMemberData m_crewData;

    private CrewMemberData GetCrewData()
    {
        if (m_crewData == null)
        {
            // Here the role comes from the PassengerSpawner singleton rather than the role
            // catalogue.
            m_crewData = new CrewMemberData(JalreFen.Singleton<PassengerSpawner>.Instance.GetRoleType(), m_appearance);
        }

        return m_crewData;
    }

    /// <summary>
    /// The shown name comes from the serialized text key, not the crew data, and is cached after
    /// the first lookup.
    /// </summary>
    public override ProcessedLanguageData.ProcessedString GetName()
    {
        if (m_cachedText == null)
        {
            m_cachedText = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_fullName).GetProcessed();
        }

        return m_cachedText;
    }

    JalreFen.TexturePool.ActiveTexture m_activeTexture = null;

    private void OnDestroy() {
        if (m_activeTexture != null) {
            m_activeTexture.StopUse();
            m_activeTexture = null;
        }
    }

    public override Texture GetTexture()
    {
        if (m_activeTexture == null) {
            m_activeTexture = GetCrewData().GetPortraitPictureTexture();
            m_activeTexture.Use();
        }

        return m_activeTexture.GetTexture();
    }

    /// <summary>
    /// Always friendly, and the speech hooks are left empty.
    /// </summary>
    public override bool IsFriendly()
    {
        return true;
    }

    public override void SetSpeechStart()
    {}

    public override void SetSpeechFinish()
    {}
}

public class TopBarSpeakerPassenger : TopBarSpeaker
{
    [SerializeField]
    private CrewMemberDataScriptableObject m_passengerDetails;
    [SerializeField]
    private TaggableItem m_sourceObjectBeforeOnShip;

    private CrewMemberData m_crewData;
    private bool m_speaking;
    private bool m_taggableSetSpeaking = false;
    private bool m_avatarSetSpeaking = false;
    private CharacterAvatar m_currentAvatar = null;
    JalreFen.TexturePool.ActiveTexture m_activeTexture = null;

    /// <summary>
    /// Crew data is built in Awake, so GetName and GetTexture depend on Awake having run.
    /// </summary>
    void Awake()
    {
        m_crewData = new CrewMemberData(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole("Passenger"), m_passengerDetails);
    }

    public override ProcessedLanguageData.ProcessedString GetName()
    {
        return m_crewData.GetFullName();
    }

    private void OnDestroy() {
        if (m_activeTexture != null) {
            m_activeTexture.StopUse();
            m_activeTexture = null;
        }
    }

    public override Texture GetTexture()
    {
        if (m_activeTexture == null) {
            m_activeTexture = m_crewData.GetPortraitPictureTexture();
            m_activeTexture.Use();
        }

        return m_activeTexture.GetTexture();
    }

    public override bool IsFriendly()
    {
        return true;
    }

    /// <summary>
    /// The speech hooks only set a flag; Update turns it into speaking marks.
    /// </summary>
    public override void SetSpeechStart()
    {
        m_speaking = true;
    }

    public override void SetSpeechFinish()
    {
        m_speaking = false;
    }

    /// <summary>
    /// While speaking, the first spawned passenger is marked as speaking; if there is none yet, the
    /// taggable source object is marked instead. A mark is sent only when the wanted state changes.
    /// For example, speech begins with no passengers, so the source object is set speaking. Then a
    /// passenger spawns, so the next frame clears the source object and marks the avatar. When
    /// speech finishes, the avatar mark is cleared.
    /// </summary>
    void Update()
    {
        bool doTaggableSetSpeaking = false;
        bool doAvaterSetSpeaking = false;

        if (m_speaking)
        {
            // The chosen avatar is kept for later speeches. A destroyed avatar compares equal to
            // null, so the current first passenger is picked again.
            if (m_currentAvatar == null)
            {
                List<CharacterAvatar> crew = JalreFen.Singleton<PassengerSpawner>.Instance.GetAllPassengers();
                if (crew.Count != 0)
                {
                    m_currentAvatar = crew[0];
                    doAvaterSetSpeaking = true;
                }
                else
                {
                    doTaggableSetSpeaking = true;
                }
            }
            else
            {
                doAvaterSetSpeaking = true;
            }
        }

        if (doTaggableSetSpeaking != m_taggableSetSpeaking)
        {
            m_sourceObjectBeforeOnShip.SetIsSpeaking(doTaggableSetSpeaking);
            m_taggableSetSpeaking = doTaggableSetSpeaking;
        }

        if (doAvaterSetSpeaking != m_avatarSetSpeaking)
        {
            if (m_currentAvatar != null)
            {
                m_currentAvatar.GetInMissionController().MarkAsSpeaking(doAvaterSetSpeaking);
            }
            m_avatarSetSpeaking = doAvaterSetSpeaking;
        }
    }
}

public class TopBarSpeakerChampion : TopBarSpeaker
{
    [SerializeField]
    private EnemyChampionInMission m_champion;

    public override ProcessedLanguageData.ProcessedString GetName()
    {
        // The champion data gives a text key, which is localized on every call.
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_champion.GetChampionData().GetName()).GetProcessed();
    }

    public override Texture GetTexture()
    {
        return m_champion.GetChampionData().GetCharacterIcon();
    }

    public override bool IsFriendly()
    {
        return false;
    }
}
