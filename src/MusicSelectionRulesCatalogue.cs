/*
 * Collects MusicSelection rules as they register and returns the same list object, so callers see
 * later registrations and any changes they make.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;

public class MusicSelectionRulesCatalogue : JalreFen.Singleton<MusicSelectionRulesCatalogue>
{
    public void RegisterMusicSelection(MusicSelection ms)
    {
        m_allMusicSelections.Add(ms);
    }

    public List<MusicSelection> GetAllSelections()
    {
        return m_allMusicSelections;
    }

    private List<MusicSelection> m_allMusicSelections = new List<MusicSelection>();
}
