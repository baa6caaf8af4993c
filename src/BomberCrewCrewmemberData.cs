using Newtonsoft.Json;

/// <summary>
/// A crew member as stored in a Bomber Crew save, read only for importing: names, the primary
/// specialisation, and the appearance indices that import-flagged appearance items match against.
/// OptIn: only members marked JsonProperty are read or written, private fields included.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class BomberCrewCrewmemberData
{
	public enum SpecialisationSkill
	{
		Piloting,
		BombAiming,
		Navigator,
		RadioOp,
		Gunning,
		Engineer
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class SkillData
	{
		[JsonProperty]
		public SpecialisationSkill m_skillType;

		[JsonProperty]
		public int m_xp;
	}

	[JsonProperty]
	private string m_firstName;

	[JsonProperty]
	private string m_surname;

	[JsonProperty]
	private SkillData m_primarySkill = new SkillData();

	[JsonProperty]
	private int m_skinToneIndex;

	[JsonProperty]
	private int m_hairStyleIndex;

	[JsonProperty]
	private int m_hairColourIndex;

	[JsonProperty]
	private int m_facialHairIndex;

	public string GetFirstName()
	{
		return m_firstName;
	}

	public string GetSurname()
	{
		return m_surname;
	}

	public SkillData GetPrimarySkill()
	{
		return m_primarySkill;
	}

	public int GetSkinToneIndex()
	{
		return m_skinToneIndex;
	}

	public int GetHairStyleIndex()
	{
		return m_hairStyleIndex;
	}

	public int GetHairColourIndex()
	{
		return m_hairColourIndex;
	}

	public int GetFacialHairIndex()
	{
		return m_facialHairIndex;
	}
}
