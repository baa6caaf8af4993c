/*
 * Stores a crew member's role identifier and XP count, and persists both to JSON. An instance is
 * built from a role type definition with zero XP, copied field by field, or deserialized.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class CrewMemberRoleData
{
	[JsonProperty]
	private string m_roleType;
	[JsonProperty]
	private int m_xpPoints;
	
	public CrewMemberRoleData()
	{

	}

	public CrewMemberRoleData(CrewMemberRoleData copy)
	{
		m_roleType = copy.m_roleType;
		m_xpPoints = copy.m_xpPoints;
	}

	public string GetRoleType()
	{
		return m_roleType;
	}

	public int GetXP()
	{
		return m_xpPoints;
	}

	public void SetXP(int newXp)
	{
		m_xpPoints = newXp;
	}

	public void ModifyXP(int amt)
	{
		// The amount is added with no clamping, so negative amounts lower XP and can take it below
		// zero.
		m_xpPoints += amt;
	}

    public CrewMemberRoleData(CrewRoleTypeData crdt)
    {
        m_xpPoints = 0;
        m_roleType = crdt.GetIdentifierName();
    }
}
