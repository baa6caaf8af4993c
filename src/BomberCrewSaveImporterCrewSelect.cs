/*
 * Collects crew that can be imported from external saves. Load rebuilds the list of slots that
 * load without error, ordered by play time. GetImportCrew then wraps every active crewman of those
 * saves, skipping hash names the campaign already lists as imported. Before any Load,
 * GetImportCrew returns an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class BomberCrewSaveImporterCrewSelect : JalreFen.Singleton<BomberCrewSaveImporterCrewSelect>
{
	[SerializeField]
	private int m_maxSlots=6;

	private List<BomberCrewSaveImporter> m_validSaves=new List<BomberCrewSaveImporter>();

	public void Load()
	{
		// Loading again reads the files afresh rather than offering the same saves twice.
		m_validSaves.Clear();
		for(int i=0;i<m_maxSlots;i++)
		{
			BomberCrewSaveImporter bomberCrewSaveImporter=new BomberCrewSaveImporter(i);
			if(bomberCrewSaveImporter.Load()==GenericSaveDataContainer<BomberCrewSaveData>.LoadError.NoError)
			{
				m_validSaves.Add(bomberCrewSaveImporter);
			}
		}
		// Longest play time first, so crew from the most played save lead the GetImportCrew list.
		m_validSaves.Sort(SortByTimePlayed);
	}

	private int SortByTimePlayed(BomberCrewSaveImporter a,BomberCrewSaveImporter b)
	{
		if(a.GetData().GetTimePlayed()>b.GetData().GetTimePlayed())
		{
			return -1;
		}
		return 1;
	}

	public List<CrewMemberData> GetImportCrew()
	{
		List<CrewMemberData> list=new List<CrewMemberData>();
		List<string> previouslyImportedCrew=JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetPreviouslyImportedCrew();
		foreach(BomberCrewSaveImporter validSave in m_validSaves)
		{
			foreach(BomberCrewCrewmemberData activeCrewman in validSave.GetData().GetActiveCrewmen())
			{
				CrewMemberData crewMemberData=new CrewMemberData(activeCrewman);
				if(!previouslyImportedCrew.Contains(crewMemberData.GetHashName()))
				{
					list.Add(crewMemberData);
				}
			}
		}
		return list;
	}
}
