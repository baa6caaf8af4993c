/*
 * Defines an editor-created asset for one backstory group. It holds an identifier, a named-text
 * key for the group's title, a prefix, and a list of entry strings that the catalogue later
 * resolves as named-text keys. AddToCatalogue registers the group with
 * CrewMemberBackstoryCatalogue, which uses ContainsString to validate entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Backstory Trait Group")]
public class CrewMemberBackstoryGroupType : CatalogueScriptableObject, RandomWeighting.IRandomWeighting
{
	[SerializeField]
	private string m_backstoryIdentifier;
	[SerializeField, NamedText]
	private string m_namedText;
    [SerializeField]
    private string m_prefix;

    [SerializeField]
    private List<string> m_allItems;

    public string GetPrefix()
    {
        return m_prefix;
    }

    public void SetAllItems(List<string> allItems)
    {
        m_allItems = allItems;
    }

    public string GetNamedText()
    {
		return m_namedText;
	}

	public override string GetIdentifierName()
	{
		return m_backstoryIdentifier;
	}

	public override void AddToCatalogue()
	{
		CrewMemberBackstoryCatalogue.Instance.RegisterGroupType(this);
	}

	public bool ContainsString(string st)
	{
		return m_allItems.Contains(st);
	}

    public string GetRandomEntry()
    {
        // The list must not be empty, because Random.Range(0, 0) returns 0 and indexing an empty
        // list throws.
        return m_allItems[UnityEngine.Random.Range(0, m_allItems.Count)];
    }

    public float GetRandomWeighting()
    {
        // The weight grows with the square root of the entry count. For example, 9 entries weigh 3
        // and 25 entries weigh 5, so larger groups are favoured but less than in proportion to
        // their size.
        return Mathf.Sqrt(m_allItems.Count);
    }
}
