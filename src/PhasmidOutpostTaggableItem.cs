/*
 * Makes a taggable item follow another item's tag state, instantly tagging it when the source tag
 * completes and clearing it when that stops. Optionally it also waits until the outpost has no
 * shield generators left.
 */
using UnityEngine;

public class PhasmidOutpostTaggableItem : MonoBehaviour
{
	[SerializeField]
	private TaggableItem m_taggableItem;

	[SerializeField]
	private TaggableItem m_copyFromTag;

	[SerializeField]
	private PhasmidOutpost m_outpost;

	[SerializeField]
	private bool m_tagAfterShieldsDestroyed;

	private bool m_isTaggable;

	private void Awake()
	{
		// Starting untaggable matches m_isTaggable's default of false, so the first change in
		// Update is a real transition.
		this.m_taggableItem.SetTaggable(false);
	}

	private void Update()
	{
		bool shouldBeTaggable = this.m_copyFromTag.IsTagComplete();
		if (this.m_tagAfterShieldsDestroyed)
		{
			shouldBeTaggable &= (this.m_outpost.GetNumberShieldGeneratorsAlive() == 0);
		}
		// Acting only on a change avoids calling InstantTag or ClearTag every frame.
		if (this.m_isTaggable != shouldBeTaggable)
		{
			this.m_isTaggable = shouldBeTaggable;
			this.m_taggableItem.SetTaggable(shouldBeTaggable);
			if (this.m_isTaggable)
			{
				this.m_taggableItem.InstantTag();
			}
			else
			{
				this.m_taggableItem.ClearTag();
			}
		}
	}
}
