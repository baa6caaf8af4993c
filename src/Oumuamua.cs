/*
 * Switches between destroyed and intact facility hierarchies. Once its scannable object is
 * scanned, it makes its navigation waypoint taggable and then tags it at once.
 */
using System.Runtime.CompilerServices;
using System.Collections;
using UnityEngine;

public class Oumuamua : MonoBehaviour
{
	[SerializeField]
	private ScannableObject m_scannableObject;

	[SerializeField]
	private TaggableItem m_taggableItemNavigation;

	[SerializeField]
	private GameObject m_facilitiesPreviouslyDestroyedHierarchy;

	[SerializeField]
	private GameObject m_facilitiesNotYetDestroyedHierarchy;

	public void SetFacilitiesHaveBeenDestroyed(bool areDestroyed)
	{
		m_facilitiesPreviouslyDestroyedHierarchy.SetActive(areDestroyed);
		m_facilitiesNotYetDestroyedHierarchy.SetActive(!areDestroyed);
	}

	private void Start()
	{
		m_scannableObject.OnObjectScanned += delegate
		{
			base.StartCoroutine(AutoTagNavWaypoint());
		};
	}

	private IEnumerator AutoTagNavWaypoint()
	{
		m_taggableItemNavigation.SetTaggable(true);
		// Waiting one frame puts the taggable state in place before InstantTag runs.
		yield return null;
		m_taggableItemNavigation.InstantTag();
		yield break;
	}
}
