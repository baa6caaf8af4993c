/// <summary>
/// Loads one slot of an external save into BomberCrewSaveData and never writes: Load hands the
/// slot's file path to the base container's loader, while Save and New report NothingToSave.
/// </summary>
public class BomberCrewSaveImporter : GenericSaveDataContainer<BomberCrewSaveData>
{
	private int m_slotIndex;

	private int m_type;

	public BomberCrewSaveImporter(int slotIndex)
	{
		// Indices 0-5 map to the V2 files and 6-11 to the B17 files; e.g. 8 gives slot 2 of type
		// 1, BC_SaveSlotB17_2.dat.
		m_slotIndex=slotIndex%6;
		m_type=((slotIndex>=6)?1:0);
	}

	public override int GetDevelopmentMinimumVersion()
	{
		return 0;
	}

	public override GenericSaveDataContainer<BomberCrewSaveData>.SaveError Save()
	{
		return GenericSaveDataContainer<BomberCrewSaveData>.SaveError.NothingToSave;
	}

	private string GetFilename()
	{
		if(m_type==1)
		{
			return $"../Bomber Crew/BC_SaveSlotB17_{m_slotIndex}.dat";
		}
		return $"../Bomber Crew/BC_SaveSlotV2_{m_slotIndex}.dat";
	}

	public override GenericSaveDataContainer<BomberCrewSaveData>.LoadError Load()
	{
		return Load(GetFilename());
	}

	public override GenericSaveDataContainer<BomberCrewSaveData>.SaveError New()
	{
		return GenericSaveDataContainer<BomberCrewSaveData>.SaveError.NothingToSave;
	}
}
