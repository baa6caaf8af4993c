/*
 * Asset naming one music trigger. Its asset name is the key into the trigger counts, cached on
 * first read by GetHashName and read again while it is empty.
 */
using Rewired;
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Music/Music Name")]
public class MusicSelectionRuleTriggerName : CatalogueScriptableObject
{
	public override string GetIdentifierName()
	{
		return this.name;
	}

	public override void AddToCatalogue()
	{
	}

    string m_hashNameCached;

    public string GetHashName()
    {
        if (string.IsNullOrEmpty(m_hashNameCached))
        {
            m_hashNameCached = this.name;
        }
        return m_hashNameCached;
    }
}
