/*
 * Gives the JSON shape read from an imported save. With opt-in member serialization, only fields
 * tagged JsonProperty are read or written, private ones included. It records completed missions
 * with the crew that flew them, active and past crewmen, and the time played. The getters return
 * the stored lists themselves, so changes made through them show up here.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class BomberCrewSaveData : GenericDataSaveable
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CrewCompletedMission
	{
		[JsonProperty]
		public string m_missionReference;

		[JsonProperty]
		public BomberCrewCrewmemberData[] m_crewCompletedWith;
	}

	[JsonProperty]
	private List<CrewCompletedMission> m_crewCompletedMissions=new List<CrewCompletedMission>();

	[JsonProperty]
	private List<BomberCrewCrewmemberData> m_activeCrewmen=new List<BomberCrewCrewmemberData>();

	[JsonProperty]
	private List<BomberCrewCrewmemberData> m_pastCrewmen=new List<BomberCrewCrewmemberData>();

	[JsonProperty]
	private TimeSpan m_saveTimeSpan;

	public TimeSpan GetTimePlayed()
	{
		return m_saveTimeSpan;
	}

	public List<BomberCrewCrewmemberData> GetActiveCrewmen()
	{
		return m_activeCrewmen;
	}

	public List<BomberCrewCrewmemberData> GetPastCrewmen()
	{
		return m_pastCrewmen;
	}

	public override void SetUpNew()
	{
	}

	public override void Upgrade(int fromVersion,int toVersion)
	{
	}

	/// <summary>
	/// Version 0, with empty SetUpNew and Upgrade bodies, means no defaults or migrations are
	/// applied here.
	/// </summary>
	public override int GetVersionNumber()
	{
		return 0;
	}
}
