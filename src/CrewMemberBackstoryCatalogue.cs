/*
 * Keeps a singleton registry of backstory trait groups, held both in a list for random picks and
 * in a dictionary keyed by identifier. Groups register themselves through their AddToCatalogue. A
 * full backstory is built from two group and entry pairs plus an age. Each pair is rendered with
 * one named-text format, the age with another, and a third format joins the pieces together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CrewMemberBackstoryCatalogue : JalreFen.Singleton<CrewMemberBackstoryCatalogue>
{
    [SerializeField]
    private int m_minAge = 21;
    [SerializeField]
    private int m_maxAge = 50;

    [SerializeField, NamedText]
    private string m_namedTextFormat;
    [SerializeField, NamedText]
    private string m_ageFormat;
    [SerializeField, NamedText]
    private string m_bioCombineFormat;

    public void RegisterGroupType(CrewMemberBackstoryGroupType groupType)
    {
        // A duplicate identifier replaces the dictionary entry, but the list keeps both groups, so
        // random picks can return either.
        m_fastLookup[groupType.GetIdentifierName()] = groupType;
        m_allGroupTypes.Add(groupType);
    }

    public List<CrewMemberBackstoryGroupType> GetAllGroupTypes()
    {
        return m_allGroupTypes;
    }

    /// <summary>
    /// Picks without replacement, weighted by each group. Returns fewer than count when there are too
    /// few groups.
    /// </summary>
    public List<CrewMemberBackstoryGroupType> GetRandomGroups(int count)
    {
        // The pool is copied so that removing picked groups leaves the registry unchanged. The
        // weights come from each group's GetRandomWeighting.
        List<CrewMemberBackstoryGroupType> poolCopy = new List<CrewMemberBackstoryGroupType>();
        poolCopy.AddRange(m_allGroupTypes);

        List<CrewMemberBackstoryGroupType> returnVal = new List<CrewMemberBackstoryGroupType>();
        while(returnVal.Count < count && poolCopy.Count > 0)
        {
            CrewMemberBackstoryGroupType selected = RandomWeighting.GetRandomFromSet(poolCopy);
            returnVal.Add(selected);
            poolCopy.Remove(selected);
        }
        return returnVal;
    }

    /// <summary>
    /// Returns false for a null or empty argument, an unknown group, or an entry that the group
    /// doesn't list.
    /// </summary>
    public bool IsValid(string group, string namedText)
    {
        if(String.IsNullOrEmpty(group) || String.IsNullOrEmpty(namedText))
        {
            return false;
        }

        CrewMemberBackstoryGroupType groupType = null;
        m_fastLookup.TryGetValue(group, out groupType);
        if(groupType != null && groupType.ContainsString(namedText))
        {
            return true;
        }
        return false;
    }

    public ProcessedLanguageData.ProcessedString GetFullBackstory(string groupA, string namedTextA, string groupB, string namedTextB, int age)
    {
        ProcessedLanguageData.ProcessedString blob1 = GetStringForGroupAndType(groupA, namedTextA);
        ProcessedLanguageData.ProcessedString blob2 = GetStringForGroupAndType(groupB, namedTextB);

        // The shared m_ageInt is overwritten on each call before its processed value is read.
        m_ageInt.SetValue(age);
        ProcessedLanguageData.ProcessedString ageString = LanguageCatalogue.Instance.GetNamedText(m_ageFormat).GetProcessed(m_ageInt.GetProcessed());

        // The combine format receives the age text first, then the first and second group blobs in
        // that order.
        return LanguageCatalogue.Instance.GetNamedText(m_bioCombineFormat).GetProcessed(ageString, blob1, blob2);
	}

	public ProcessedLanguageData.ProcessedString GetStringForGroupAndType(string group, string namedText)
	{
		CrewMemberBackstoryGroupType groupType = null;
		// The group must not be null, because Dictionary.TryGetValue throws on a null key. An
		// unknown group or entry gives the Empty string.
		m_fastLookup.TryGetValue(group, out groupType);
		if (groupType != null && groupType.ContainsString(namedText))
		{
			return LanguageCatalogue.Instance.GetNamedText(m_namedTextFormat).GetProcessed(LanguageCatalogue.Instance.GetNamedText(groupType.GetNamedText()).GetProcessed(), LanguageCatalogue.Instance.GetNamedText(namedText).GetProcessed());
		}
		return ProcessedLanguageData.ProcessedString.Empty;
    }

    public int GetRandomAge()
    {
        // The integer Random.Range excludes the maximum, so the defaults of 21 and 50 give ages
        // from 21 to 49.
        return UnityEngine.Random.Range(m_minAge, m_maxAge);
    }

    private List<CrewMemberBackstoryGroupType> m_allGroupTypes = new List<CrewMemberBackstoryGroupType>();
    private Dictionary<string, CrewMemberBackstoryGroupType> m_fastLookup = new Dictionary<string, CrewMemberBackstoryGroupType>(); 

    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_ageInt = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
}
