/*
 * At Start, looks up the area information for a configured area and tells the Oumuamua component
 * on its main environmental object that its facilities are intact, which shows the intact
 * hierarchy.
 */
using System.Runtime.CompilerServices;
using JalreFen;
using UnityEngine;

public class MarkOumuamuaMission : MonoBehaviour
{
	[SerializeField]
	private AreaData m_oumuamuaAreaData;

	private void Start()
	{
		AreaInformation areaInformation = Singleton<AreaManager>.Instance.GetAreaInformation(this.m_oumuamuaAreaData);
		areaInformation.GetMainEnvironmentalObject().GetComponent<Oumuamua>().SetFacilitiesHaveBeenDestroyed(false);
	}
}
