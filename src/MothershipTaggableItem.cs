/*
 * Makes an item taggable, and tags it at once, only after another item's tag is complete and, if
 * set, the mothership has no active shield generators.
 */
using UnityEngine;

public class MothershipTaggableItem : MonoBehaviour
{
	[SerializeField] private TaggableItem m_taggableItem;
	[SerializeField] private bool m_onlyTaggableAfterGeneratorsDestroyed;
	[SerializeField] private EnemyMothership m_mothership;
	[SerializeField] private TaggableItem m_copyTagStatus;

	private bool m_setTaggable;

	void Awake ()
	{
		m_taggableItem.SetTaggable (false);
	}

	void Update ()
	{
		bool tagable = m_copyTagStatus.IsTagComplete ();

		if (m_onlyTaggableAfterGeneratorsDestroyed)
		{
			tagable = tagable && m_mothership.GetActiveShieldGeneratorCount() == 0;
		}

		// Acts only on changes; making the item untaggable also clears any existing tag.
		if (m_setTaggable != tagable)
		{
			m_setTaggable = tagable;

			m_taggableItem.SetTaggable (tagable);

			if (tagable)
			{
				m_taggableItem.InstantTag ();
			}
			else
			{
				m_taggableItem.ClearTag ();
			}
		}
	}
}
