/*
 * At Start, creates an overlay from the prefab and hands it the transforms to follow and the
 * character whose status it shows. OnDestroy destroys that instance along with this component.
 */
using System;
using UnityEngine;

public class StatusOverlayTracker : MonoBehaviour
{
	[SerializeField]
	private GameObject m_prefabToUse;

	[SerializeField]
	private Transform m_transformToFollow;

	[SerializeField]
	private Transform m_upTransform;

	[SerializeField]
	private float m_upAmount = 1f;

	[SerializeField]
	private CharacterAvatar m_characterAvatar;

	private GameObject m_instance;

	private void Start()
	{
		this.m_instance = UnityEngine.Object.Instantiate<GameObject>(this.m_prefabToUse);
		this.m_instance.GetComponent<TrackUIElementToWorldObjectComplex>().SetUp(this.m_transformToFollow, this.m_upTransform, this.m_upAmount);
		this.m_instance.GetComponent<CharacterStatusOverlay>().SetUp(this.m_characterAvatar);
	}

	/// <summary>
	/// The instance is created without a parent, so it is destroyed here explicitly.
	/// </summary>
	private void OnDestroy()
	{
		UnityEngine.Object.Destroy(this.m_instance);
	}
}
