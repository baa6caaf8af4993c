using System;
using UnityEngine;
using JalreFen;

/// <summary>
/// Asset describing when a music cue may start, continue and be interrupted. Registered by name in
/// the music rules catalogue.
/// </summary>
[CreateAssetMenu(menuName = "Space Crew/Music/Music Selection")]
public class MusicSelection : CatalogueScriptableObject
{
    [Serializable]
    public class TriggerNamePair
    {
        [SerializeField]
        public MusicSelectionRuleTriggerName m_triggerName;
        //false means will NOT consider this trigger at that particular part of the logic
        //these are equivalent functions, e.g. can choose to start if this or that is true but could not continue if that is false if desired
        [SerializeField]
        public bool m_requiredToStart;
        [SerializeField]
        public bool m_requiredOffToStart;

        [SerializeField]
        public bool m_requiredToContinue;
        [SerializeField]
        public bool m_requiredOffToContinue;
    }

    [SerializeField]
    public TriggerNamePair[] m_respondToTriggers;

    [SerializeField]
    [WingroveAudio.AudioEventName]
    public string m_cueToFire;

    [SerializeField]
    public float m_silencePreviousRequired;

    [SerializeField]
    public float m_timeInMissionRequired;

    [SerializeField]
    public MusicSelectionRules.MusicPriority m_priority;

    [SerializeField]
    public int m_subPriority;

    [SerializeField]
    public float m_minPlayTime;

    [SerializeField]
    public bool m_noRepeats;

    //if the music has not changed in longer than this time, force replay of the same music. does not apply to play-out selections.
    [SerializeField]
    public float m_forceRetriggerAfterTime;

    //if we do another choice, make this one interrupt even if we respect cues (does NOT stop play-out and cue logic does override this if it is an ongoing commitment)
    [SerializeField]
    public bool m_interruptAny;

    /// <summary>
    /// The asset name is the catalogue key, so renaming the asset changes its identifier.
    /// </summary>
    public override string GetIdentifierName()
    {
        return name;
    }

    public override void AddToCatalogue()
    {
        Singleton<MusicSelectionRulesCatalogue>.Instance.RegisterMusicSelection(this);
    }
}
