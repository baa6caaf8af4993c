/*
 * Shows a skill effect by activating a GameObject tree, and does nothing when none is assigned.
 */
using UnityEngine;

public class SkillEffectEnablerHierarchy : SkillEffectEnabler
{
	[SerializeField]
	private GameObject m_hierarchy;

	public override void SetSkillEnabled(bool enabled)
	{
		if ((bool)m_hierarchy)
		{
			m_hierarchy.SetActive(enabled);
		}
	}
}
