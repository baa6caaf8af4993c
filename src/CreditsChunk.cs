/*
 * Holds one block of credits that is shown only in builds carrying its build flags. GetItems
 * returns null when the chunk's own flags fail, and otherwise a new list of the items whose own
 * flags pass.
 */
using System.Collections.Generic;
using JalreFen;
using UnityEngine;

[CreateAssetMenu(menuName = "GarvoFen/Credits/Credits Chunk")]
public class CreditsChunk : ScriptableObject
{
	[SerializeField]
	private string[] m_onlyWithBuildFlags;

	[SerializeField]
	private CreditsPopulator.CreditsItem[] m_allCredits;

	/// <summary>
	/// Every flag must be present in VersionInfo for a true result, so an empty or all-present
	/// array passes and one missing flag fails.
	/// </summary>
	private bool IsValid(string[] onlyWithBuildFlags)
	{
		bool result = true;
		string[] flags = onlyWithBuildFlags;
		foreach (string buildFlag in flags)
		{
			if (!Singleton<VersionInfo>.Instance.ContainsFlag(buildFlag))
			{
				result = false;
			}
		}
		return result;
	}

	public List<CreditsPopulator.CreditsItem> GetItems()
	{
		if (IsValid(m_onlyWithBuildFlags))
		{
			List<CreditsPopulator.CreditsItem> items = new List<CreditsPopulator.CreditsItem>();
			CreditsPopulator.CreditsItem[] allCredits = m_allCredits;
			foreach (CreditsPopulator.CreditsItem item in allCredits)
			{
				if (IsValid(item.m_onlyWithBuildFlags))
				{
					items.Add(item);
				}
			}
			return items;
		}
		return null;
	}
}
