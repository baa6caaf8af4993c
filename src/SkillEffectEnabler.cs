/*
 * Base for components that show or hide a skill's visual effect.
 */
using UnityEngine;

public abstract class SkillEffectEnabler : MonoBehaviour
{
	public abstract void SetSkillEnabled(bool enabled);
}
