/*
 * Chooses difficulty settings from the campaign's research total. The settings array is scanned in
 * order, and the last entry whose research threshold has been reached wins; an offset can then
 * shift the choice up or down within the array's bounds. Each setting bundles numeric tuning
 * values, and some of these values are blended between an easiest and a hardest value according to
 * the current balance reaction.
 */
using JalreFen;
using System;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Space Crew/Difficulty Settings")]
public class GameDifficultySettings : ScriptableObject
{
    [SerializeField]
    private DifficultySetting[] m_difficultySettings;

    public DifficultySetting GetCurrentDifficultySetting(int offset = 0)
    {
        int activeResearch = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetResearch();
        int matchingIndex = 0;
        int writeIndex = 0;
        // Stops at the first threshold above the research total, so thresholds are expected in
        // ascending order. Example: thresholds 0, 100, 250 and research 150 select index 1.
        foreach(DifficultySetting difficultySetting in m_difficultySettings)
        {
            // Research below even the first threshold leaves the match at index 0.
            if(activeResearch < difficultySetting.m_minResearchPoints)
            {
                break;
            }
            matchingIndex = writeIndex;
            ++writeIndex;
        }

        // The offset is clamped into the array's range: with three entries, index 1 plus offset 5
        // gives 2.
        int index = Mathf.Clamp(matchingIndex + offset, 0, m_difficultySettings.Length-1);
        return m_difficultySettings[index];
    }

    /// <summary>
    /// Uses the same threshold scan and clamping as GetCurrentDifficultySetting, but returns the
    /// index instead of the entry.
    /// </summary>
    public int GetCurrentDifficultySettingIndex(int offset)
    {
        int activeResearch = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetResearch();
        int matchingIndex = 0;
        int writeIndex = 0;
        foreach (DifficultySetting difficultySetting in m_difficultySettings)
        {
            if (activeResearch < difficultySetting.m_minResearchPoints)
            {
                break;
            }
            matchingIndex = writeIndex;
            ++writeIndex;
        }

        return Mathf.Clamp(matchingIndex + offset, 0, m_difficultySettings.Length - 1);
    }

    [Serializable]
    public class DynamicDifficultyVariable
    {
        [SerializeField]
        private float m_easiestValue;
        [SerializeField]
        private float m_hardestValue;

        /// <summary>
        /// Mathf.Lerp clamps t to the range 0 to 1, so t 0 gives the easiest value and t 1 gives
        /// the hardest.
        /// </summary>
        public float GetResult(float t)
        {
            return Mathf.Lerp(m_easiestValue, m_hardestValue, t);
        }

        public float GetKickResult()
        {
            // Example: an adjust of 0.25 gives t 0.75, which lies three quarters of the way toward
            // the hardest value.
            return GetResult(1f - Singleton<BalanceReactionState>.Instance.GetDifficultyAdjust01()); //easier if doing well
        }
    }

    [Serializable]
    public class DifficultySetting
    {
        /// <summary>
        /// This is the research threshold that GetCurrentDifficultySetting compares against the
        /// campaign total.
        /// </summary>
        [SerializeField]
        public int m_minResearchPoints;
        [SerializeField]
        public DynamicDifficultyVariable m_enemyDamageMultiplier;
        [SerializeField]
        public DynamicDifficultyVariable m_enemyAccuracy;
        [SerializeField]
        public int m_newRecruitStartingLevel0Based;
        [SerializeField]
        public ShipUpgradeSpecification m_defaultShip;
        [SerializeField]
        public int m_minBoardersTotal;
        [SerializeField]
        public int m_maxBoardersTotal;
        [SerializeField]
        public int m_maxBoardersTougher;
        [SerializeField]
        public int m_minBoardersTougher;
        [SerializeField]
        public float m_shapingDifficultyModifierOffset;
        [SerializeField]
        public float m_enemyHealthMultiplier = 1f;
        [SerializeField]
        public int m_maxGroupAlign = 2;
        [SerializeField]
        public int m_maxWingsDirect = 2;
        [SerializeField]
        public float m_passengerHealthMultiplier = 1f;
        [SerializeField]
        public CrewEquipmentCataloguePreset m_newRecruitEquipmentPreset;
    }
}
