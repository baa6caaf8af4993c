/*
 * Restarts a sprite animation each time a shared timer crosses a loop boundary. The loop length
 * comes from the shield recharge rate, so sections with the same rate restart together.
 */
using UnityEngine;

public class ShieldSectionRechargeAnimController : MonoBehaviour
{
	[SerializeField]
	private tk2dSpriteAnimator m_spriteAnimator;

	[SerializeField]
	private float m_minLoopTime;

	[SerializeField]
	private float m_maxLoopTime;

	[SerializeField]
	private ShieldSectionStatusColours m_shieldSectionStatusColours;

	private bool m_playing;

	private float m_currentRate;

	public void SetPlaying(bool isPlaying, float shieldRechargeRateNormalised)
	{
		// A rate of 0 gives m_maxLoopTime and 1 gives m_minLoopTime, and Mathf.Lerp clamps the
		// rate to that range. With a minimum of 0.5 and a maximum of 2, a rate of 0.5 gives 1.25.
		this.m_currentRate = Mathf.Lerp(this.m_maxLoopTime, this.m_minLoopTime, shieldRechargeRateNormalised);
		if (this.m_playing != isPlaying)
		{
			this.m_playing = isPlaying;
		}
	}

	private void Update()
	{
		if (this.m_playing)
		{
			float animSyncTimer = this.m_shieldSectionStatusColours.GetAnimSyncTimer();
			float previousTimer = animSyncTimer - Time.deltaTime;
			// These lines take the timer modulo the loop length for this frame and the last one.
			// If the position went down, the loop wrapped. For a length of 1, timer 2.05 and delta
			// 0.1, the previous position is 0.95 and the current one 0.05, so the animation
			// restarts.
			float loopPosition = animSyncTimer - (float)Mathf.FloorToInt(animSyncTimer / this.m_currentRate) * this.m_currentRate;
			float previousLoopPosition = previousTimer - (float)Mathf.FloorToInt(previousTimer / this.m_currentRate) * this.m_currentRate;
			if (previousLoopPosition > loopPosition)
			{
				this.m_spriteAnimator.StopAndResetFrame();
				this.m_spriteAnimator.Play();
				this.m_spriteAnimator.ClipFps = 30f;
			}
		}
	}
}
