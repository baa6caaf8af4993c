/*
 * Shows one radar blip, made of a sprite and a line drawn toward the display plane, which appear
 * when pulsed and fade out along the associated object's gradient. Tick, called through UpdateList
 * while the blip is enabled, counts the visible time down. It also picks the above or below sprite
 * and the line direction from the blip's local height.
 */
using UnityEngine;

public class ShipProximityScannerBlip : MonoBehaviour, UpdateList.ManualUpdateable
{
	[SerializeField]
	private Transform m_transform;

	[SerializeField]
	private Transform m_lineTransform;

	[SerializeField]
	private tk2dSprite m_sprite;

	[SerializeField]
	private tk2dSlicedSprite m_line;

	private bool m_pulsing;

	private ShipProximityScannerObject m_associatedObject;

	private float m_pulseVisibleTime;

	private float m_pulseVisibleTimeMax;

	public void Initialize()
	{
		m_pulsing = false;
		m_sprite.gameObject.SetActive(false);
		m_line.gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		UpdateList.RegisterUpdate(this);
	}

	public void SetAssociatedObject(ShipProximityScannerObject obj)
	{
		m_associatedObject = obj;
	}

	public void DoPulse(Vector3 localPosition, float visibleTime)
	{
		// A blip that is already pulsing keeps its position and only has its visible time
		// restarted.
		if (!m_pulsing && m_transform != null)
		{
			m_transform.localPosition = localPosition;
			// The line length equals the blip's distance from the display plane, which is the
			// absolute value of its local y, because Transform.up has unit length.
			float magnitude = (m_transform.parent.up * (0f - m_transform.localPosition.y)).magnitude;
			m_line.dimensions = new Vector2(m_line.dimensions.x, magnitude);
			m_sprite.gameObject.SetActive(true);
			m_line.gameObject.SetActive(true);
		}
		m_pulsing = true;
		m_pulseVisibleTime = (m_pulseVisibleTimeMax = visibleTime);
	}

	public void Tick()
	{
		if (m_pulsing)
		{
			m_pulseVisibleTime -= Time.deltaTime;
			// The fade parameter runs from 0 at the pulse to 1 when the time runs out; e.g. a
			// visible time of 2 with 0.5 left gives 0.75.
			float time = Mathf.Clamp01(1f - m_pulseVisibleTime / m_pulseVisibleTimeMax);
			m_sprite.color = m_associatedObject.GetPulseGradient().Evaluate(time);
			m_line.color = m_associatedObject.GetPulseGradient().Evaluate(time);
			if (m_pulseVisibleTime < 0f)
			{
				m_pulsing = false;
				m_sprite.gameObject.SetActive(false);
				m_line.gameObject.SetActive(false);
			}
		}
		// Keeps the blip unrotated in world space however the parent turns.
		m_transform.rotation = Quaternion.identity;
		if (m_transform.localPosition.y >= 0f)
		{
			m_sprite.SetSprite(m_associatedObject.GetSpriteAbove());
			m_lineTransform.rotation = Quaternion.LookRotation(-m_transform.parent.up);
		}
		else
		{
			m_sprite.SetSprite(m_associatedObject.GetSpriteBelow());
			m_lineTransform.rotation = Quaternion.LookRotation(m_transform.parent.up);
		}
	}

	/// <summary>
	/// Resetting here means a pooled blip is hidden and not pulsing when it is reused.
	/// </summary>
	private void OnDisable()
	{
		UpdateList.DeregisterUpdate(this);
		m_pulsing = false;
		m_sprite.gameObject.SetActive(false);
		m_line.gameObject.SetActive(false);
	}
}
