/*
 * Keeps singleton pools of male first names, female first names and surnames. Each Register call
 * appends to the matching pool, duplicates included, and each Get call draws one name uniformly at
 * random.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrewNamesCatalogue : JalreFen.Singleton<CrewNamesCatalogue>
{
	private List<string> m_firstNameDataMale = new List<string>();
    private List<string> m_firstNameDataFemale = new List<string>();
    private List<string> m_surnameData = new List<string>();

    public void RegisterSurnames(string [] surnameData)
    {
        m_surnameData.AddRange(surnameData);
    }

    public void RegisterFirstNamesMale(string[] firstnameDataMale)
    {
        m_firstNameDataMale.AddRange(firstnameDataMale);
    }

    public void RegisterFirstNamesFemale(string[] firstNameDataFemale)
    {
        m_firstNameDataFemale.AddRange(firstNameDataFemale);
    }

    public string GetSurname()
    {
        // The integer Random.Range excludes its upper bound, so every index is valid. An empty
        // pool gives index 0 and the lookup throws, so names must be registered before any draw.
        return m_surnameData[Random.Range(0, m_surnameData.Count)];
    }

    public string GetFirstNameMale()
    {
        return m_firstNameDataMale[Random.Range(0, m_firstNameDataMale.Count)];
    }

    public string GetFirstNameFemale()
    {
        return m_firstNameDataFemale[Random.Range(0, m_firstNameDataFemale.Count)];
    }
}
