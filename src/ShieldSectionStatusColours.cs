/*
 * Holds the colour gradients shared by the shield displays and a timer that the recharge
 * animations use to stay in step.
 */
using UnityEngine;

public class ShieldSectionStatusColours : MonoBehaviour
{
	[SerializeField]
	private Gradient m_colorGradient;

	[SerializeField]
	private Gradient m_colorGradientHull;

	[SerializeField]
	private Gradient m_colorGradientText;

	private float m_animSyncTimer;

	private bool m_gotThisFrame;

	public Gradient GetColorGradientForShield()
	{
		return this.m_colorGradient;
	}

	public Gradient GetColorGradientForShieldText()
	{
		return this.m_colorGradientText;
	}

	public Gradient GetColorGradientForHull()
	{
		return this.m_colorGradientHull;
	}

	/// <summary>
	/// Reading the timer marks it as in use. Update resets it to zero in any frame after a frame in
	/// which nothing read it.
	/// </summary>
	public float GetAnimSyncTimer()
	{
		this.m_gotThisFrame = true;
		return this.m_animSyncTimer;
	}

	private void Update()
	{
		this.m_animSyncTimer += Time.deltaTime;
		// Because of this reset, the timer starts again from zero whenever readers return after a
		// gap of one unread frame.
		if (!this.m_gotThisFrame)
		{
			this.m_animSyncTimer = 0f;
		}
		this.m_gotThisFrame = false;
	}
}
