/*
 * Defines an editor-created asset that points to up to three text assets of names. AddToCatalogue
 * splits each assigned asset into lines and appends them to the matching pool in
 * CrewNamesCatalogue. An unassigned asset is skipped.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Crew Names")]
public class CrewNamesCatalogueItem : CatalogueScriptableObject
{
	public override string GetIdentifierName()
	{
        return name;
	}

    public override void AddToCatalogue()
    {
		if (m_surnamesText != null)
		{
			// Splitting on both carriage return and newline while dropping empty entries handles
			// either line ending. For example, "Ann\r\nBo" gives "Ann" and "Bo", but spaces around
			// a name are kept.
			string[] allSurnames = m_surnamesText.text.Split("\n\r".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            CrewNamesCatalogue.Instance.RegisterSurnames(allSurnames);
		}

  		if (m_firstNamesMaleText != null)
  		{
  			string[] allFirstNames = m_firstNamesMaleText.text.Split("\n\r".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            CrewNamesCatalogue.Instance.RegisterFirstNamesMale(allFirstNames);
  		}

  		if (m_firstNamesFemaleText != null)
  		{
  			string[] allFirstNames = m_firstNamesFemaleText.text.Split("\n\r".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            CrewNamesCatalogue.Instance.RegisterFirstNamesFemale(allFirstNames);
  		}
    }

	[SerializeField]
	private TextAsset m_surnamesText;
	[SerializeField]
	private TextAsset m_firstNamesMaleText;
    [SerializeField]
    private TextAsset m_firstNamesFemaleText;
}
