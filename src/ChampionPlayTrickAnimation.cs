/*
 * Plays trick clips by name on a legacy Animation component, either a given clip or one picked at
 * random.
 */
using UnityEngine;

public class ChampionPlayTrickAnimation : MonoBehaviour
{
	[SerializeField] private AnimationClip[] m_trickAnimations;
	[SerializeField] private Animation m_animation;

	public bool CanPlayTrick()
	{
		return !m_animation.isPlaying;
	}

	public void ForceTrick(AnimationClip trickClip)
	{
		m_animation.Play (trickClip.name);
	}

	public void PlayTrick()
	{
		// The int overload of Range excludes its upper bound, so every index is valid.
		m_animation.Play (m_trickAnimations [UnityEngine.Random.Range (0, m_trickAnimations.Length)].name);
	}
}
