using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stack of feature block masks pushed by tutorial steps and scripted events. A feature is blocked
/// while any pushed mask blocks it; each push is undone by a pop of the same mask.
/// </summary>
public class GameFeatureBlockSettings : JalreFen.Singleton<GameFeatureBlockSettings>
{
    [Serializable]
    public class GameFeatureBlockSettingsMask
    {
        [SerializeField]
        public bool m_blockCCTV;
        [SerializeField]
        public bool m_blockCharacterMove;
        [SerializeField]
        public bool m_blockCharacterSelect;
        [SerializeField]
        public bool m_blockEquipmentRacks;
        [SerializeField]
        public bool m_blockExternalMovement;
        [SerializeField]
        public bool m_blockPanelInteractions;
        [SerializeField]
        public bool m_blockTagging;
        [SerializeField]
        public bool m_blockUnreliableSystems;
    }

    private List<GameFeatureBlockSettingsMask> m_pushedSettings = new List<GameFeatureBlockSettingsMask>();
    private GameFeatureBlockSettingsMask m_combined = new GameFeatureBlockSettingsMask();

    public void PushSettings(GameFeatureBlockSettingsMask mask)
    {
        m_pushedSettings.Add(mask);
        Recombine();
    }

    /// <summary>
    /// Removes one earlier push of this mask; a mask that was never pushed changes nothing.
    /// </summary>
    public void PopSettings(GameFeatureBlockSettingsMask mask)
    {
        m_pushedSettings.Remove(mask);
        Recombine();
    }

    /// <summary>
    /// The union of every pushed mask. The returned object is rebuilt on each push and pop, so
    /// callers should read it rather than keep it.
    /// </summary>
    public GameFeatureBlockSettingsMask GetTutorialBlockSettingDetails()
    {
        return m_combined;
    }

    private void Recombine()
    {
        GameFeatureBlockSettingsMask combined = new GameFeatureBlockSettingsMask();
        foreach (GameFeatureBlockSettingsMask mask in m_pushedSettings)
        {
            combined.m_blockCCTV |= mask.m_blockCCTV;
            combined.m_blockCharacterMove |= mask.m_blockCharacterMove;
            combined.m_blockCharacterSelect |= mask.m_blockCharacterSelect;
            combined.m_blockEquipmentRacks |= mask.m_blockEquipmentRacks;
            combined.m_blockExternalMovement |= mask.m_blockExternalMovement;
            combined.m_blockPanelInteractions |= mask.m_blockPanelInteractions;
            combined.m_blockTagging |= mask.m_blockTagging;
            combined.m_blockUnreliableSystems |= mask.m_blockUnreliableSystems;
        }
        m_combined = combined;
    }
}
