using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mixes any number of running flashes into one colour each frame and writes it to its renderers
/// as _FlashAddition through a shared property block. Other scripts may put their own values in
/// the same block and mark it changed.
/// </summary>
public class FlashManager : MonoBehaviour
{
	/// <summary>
	/// One running flash. A duration of 0 runs until removed or faded; otherwise the flash ends when
	/// its time runs out, fading over the last m_fadeEffect share of its duration.
	/// </summary>
	public class ActiveFlash
	{
		public float m_duration;
		public float m_timeRemaining;
		public float m_flashFrequency;
		public float m_fadeEffect;
		public int m_levels;
		public float m_phaseAmt;
		public Color m_maxColor;
		public float m_time;
		public bool m_useGradientAndCurve;
		public Gradient m_gradient;
		public AnimationCurve m_animationCurve;
		public float m_curveTimeLength;
		public Action m_onFinished;
	}

	[SerializeField]
	private Renderer[] m_renderers;

	private List<ActiveFlash> m_activeFlashes = new List<ActiveFlash>();
	private MaterialPropertyBlock m_propertyBlock;
	private bool m_propertyBlockChanged;
	private FlashManager m_inheritFrom;
	private Color m_currentColor;
	private Color m_lastSetColor;
	private bool m_hasSetColor;

	public Renderer[] GetRenderers()
	{
		return m_renderers;
	}

	public void SetRenderers(Renderer[] renderers)
	{
		m_renderers = renderers;
		m_propertyBlockChanged = true;
	}

	public MaterialPropertyBlock GetMaterialPropertyBlock()
	{
		if (m_propertyBlock == null)
		{
			m_propertyBlock = new MaterialPropertyBlock();
		}
		return m_propertyBlock;
	}

	/// <summary>
	/// The block is written to the renderers on the next update.
	/// </summary>
	public void SetPropertyBlockChanged()
	{
		m_propertyBlockChanged = true;
	}

	/// <summary>
	/// The other manager's current colour is added to this one's, so this object shows that one's
	/// flashes too.
	/// </summary>
	public void SetInheritFrom(FlashManager other)
	{
		m_inheritFrom = other;
	}

	public Color GetCurrentColor()
	{
		return m_currentColor;
	}

	/// <summary>
	/// Passing the flash returned earlier updates it in place; null, or a flash that has already
	/// ended, starts a new one.
	/// </summary>
	public ActiveFlash AddOrUpdateFlash(float duration, float flashFrequency, float fadeEffect, int levels, float phaseAmt, Color maxColor, ActiveFlash existing, Action onFinished = null)
	{
		ActiveFlash flash = GetOrStart(existing, duration);
		flash.m_duration = duration;
		flash.m_flashFrequency = flashFrequency;
		flash.m_fadeEffect = fadeEffect;
		flash.m_levels = levels;
		flash.m_phaseAmt = phaseAmt;
		flash.m_maxColor = maxColor;
		flash.m_useGradientAndCurve = false;
		flash.m_onFinished = onFinished;
		return flash;
	}

	public ActiveFlash AddOrUpdateFlash(FlashManagerFlashSetting setting, ActiveFlash existing)
	{
		ActiveFlash flash = GetOrStart(existing, setting.m_duration);
		flash.m_duration = setting.m_duration;
		flash.m_flashFrequency = setting.m_flashFrequency;
		flash.m_fadeEffect = setting.m_fadeEffect;
		flash.m_levels = setting.m_levels;
		flash.m_phaseAmt = setting.m_phaseAmt;
		flash.m_maxColor = setting.m_maxColor;
		flash.m_useGradientAndCurve = setting.m_useGradientAndCurve;
		flash.m_gradient = setting.m_gradient;
		flash.m_animationCurve = setting.m_animationCurve;
		flash.m_curveTimeLength = setting.m_curveTimeLength;
		return flash;
	}

	/// <summary>
	/// Turns a flash into one that fades out and ends after the given duration.
	/// </summary>
	public void FadeExistingFlash(ActiveFlash flash, float duration, float fadeEffect, Action onFinished = null)
	{
		if (flash != null)
		{
			flash.m_duration = duration;
			flash.m_timeRemaining = duration;
			flash.m_fadeEffect = fadeEffect;
			if (onFinished != null)
			{
				flash.m_onFinished = onFinished;
			}
		}
	}

	public void RemoveFlash(ActiveFlash flash)
	{
		m_activeFlashes.Remove(flash);
	}

	private ActiveFlash GetOrStart(ActiveFlash existing, float duration)
	{
		if (existing != null && m_activeFlashes.Contains(existing))
		{
			return existing;
		}
		ActiveFlash flash = new ActiveFlash();
		flash.m_timeRemaining = duration;
		m_activeFlashes.Add(flash);
		return flash;
	}

	private Color Evaluate(ActiveFlash flash)
	{
		Color c;
		if (flash.m_useGradientAndCurve)
		{
			float t = flash.m_curveTimeLength > 0f ? Mathf.Repeat(flash.m_time, flash.m_curveTimeLength) / flash.m_curveTimeLength : 0f;
			c = flash.m_gradient.Evaluate(flash.m_animationCurve.Evaluate(t));
		}
		else
		{
			// The pulse runs 0..1 at the flash frequency, is stepped into the given number of
			// levels, and phaseAmt blends from a steady colour (0) to the full pulse (1).
			float pulse = 0.5f - 0.5f * Mathf.Cos(flash.m_time * flash.m_flashFrequency * Mathf.PI * 2f);
			if (flash.m_levels > 0)
			{
				pulse = Mathf.Round(pulse * flash.m_levels) / flash.m_levels;
			}
			c = flash.m_maxColor * Mathf.Lerp(1f, pulse, flash.m_phaseAmt);
		}
		if (flash.m_duration > 0f && flash.m_fadeEffect > 0f)
		{
			c *= Mathf.Clamp01(flash.m_timeRemaining / flash.m_duration / flash.m_fadeEffect);
		}
		return c;
	}

	private void LateUpdate()
	{
		float dt = Time.deltaTime;
		Color total = Color.black;
		for (int i = m_activeFlashes.Count - 1; i >= 0; i--)
		{
			ActiveFlash flash = m_activeFlashes[i];
			flash.m_time += dt;
			if (flash.m_duration > 0f)
			{
				flash.m_timeRemaining -= dt;
				if (flash.m_timeRemaining <= 0f)
				{
					m_activeFlashes.RemoveAt(i);
					if (flash.m_onFinished != null)
					{
						flash.m_onFinished();
					}
					continue;
				}
			}
			Color c = Evaluate(flash);
			total.r += c.r;
			total.g += c.g;
			total.b += c.b;
		}
		if (m_inheritFrom != null)
		{
			Color inherited = m_inheritFrom.GetCurrentColor();
			total.r += inherited.r;
			total.g += inherited.g;
			total.b += inherited.b;
		}
		total.a = 1f;
		m_currentColor = total;
		if (!m_hasSetColor || !m_lastSetColor.FastEquals(total) || m_propertyBlockChanged)
		{
			m_hasSetColor = true;
			m_lastSetColor = total;
			SetColor(total);
			m_propertyBlockChanged = false;
		}
	}

	protected virtual void SetColor(Color c)
	{
		MaterialPropertyBlock block = GetMaterialPropertyBlock();
		block.SetColor("_FlashAddition", c);
		if (m_renderers != null)
		{
			foreach (Renderer r in m_renderers)
			{
				if (r != null)
				{
					r.SetPropertyBlock(block);
				}
			}
		}
	}
}
