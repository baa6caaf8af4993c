/*
 * Asset holding serialized flash parameters (gradient and curve, timing, frequency, fade, colour
 * limits and levels), creatable from the asset menu; it only stores values and nothing here reads
 * them.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Example Studio/Flash Manager Flash Setting")]
public class FlashManagerFlashSetting : ScriptableObject
{
	[SerializeField] public bool m_useGradientAndCurve;
	[SerializeField] public Gradient m_gradient;
	[SerializeField] public AnimationCurve m_animationCurve;
	[SerializeField] public float m_curveTimeLength;
	[SerializeField] public float m_duration;
	[SerializeField] public float m_flashFrequency;
	[SerializeField] public float m_fadeEffect;
	[SerializeField] public Color m_maxColor;
	[SerializeField] public float m_phaseAmt = 1;
	[SerializeField] public int m_levels = 255;
}
