using UnityEngine;

/// <summary>
/// Plays the damage, health, radiation, oxygen and healing flashes from the FlashCatalogue on a
/// FlashManager. The lasting states keep one tracked flash each, so calling them every frame
/// updates that flash instead of stacking new ones.
/// </summary>
public class DamageFlash : MonoBehaviour
{
	[SerializeField]
	private FlashManager m_flashManager;

	/// <summary>
	/// Ship systems use the system variant of the low-health flash.
	/// </summary>
	[SerializeField]
	private bool m_isSystem;

	private FlashManager.ActiveFlash m_lowHealthFlash;
	private FlashManagerFlashSetting m_lowHealthSetting;
	private FlashManager.ActiveFlash m_destroyedFlash;
	private FlashManager.ActiveFlash m_irradiatedFlash;
	private FlashManager.ActiveFlash m_beingIrradiatedFlash;
	private FlashManager.ActiveFlash m_oxygenFlash;
	private FlashManager.ActiveFlash m_frozenDeadFlash;
	private FlashManager.ActiveFlash m_healingFlash;
	private bool m_isDestroyed;

	public void SetFlashManager(FlashManager flashManager)
	{
		m_flashManager = flashManager;
	}

	private FlashCatalogue GetCatalogue()
	{
		return JalreFen.Singleton<FlashCatalogue>.Instance;
	}

	/// <summary>
	/// A one-off hit flash, never tracked; a destroyed object uses the already-destroyed variant.
	/// </summary>
	public void DoFlash()
	{
		m_flashManager.AddOrUpdateFlash(m_isDestroyed ? GetCatalogue().GetDamageHitAlreadyDestroyed() : GetCatalogue().GetDamageHit(), null);
	}

	/// <summary>
	/// instant picks the critical flash over the ordinary low-health one. With once, a low-health
	/// flash already showing the same setting is left running rather than updated.
	/// </summary>
	public void DoLowHealth(bool instant, bool once = false)
	{
		FlashManagerFlashSetting setting;
		if (instant)
		{
			setting = GetCatalogue().GetLowHealthCritical();
		}
		else
		{
			setting = m_isSystem ? GetCatalogue().GetLowHealthSystem() : GetCatalogue().GetLowHealthFlash();
		}
		if (once && m_lowHealthFlash != null && m_lowHealthSetting == setting)
		{
			return;
		}
		if (m_lowHealthSetting != setting && m_lowHealthFlash != null)
		{
			m_flashManager.RemoveFlash(m_lowHealthFlash);
			m_lowHealthFlash = null;
		}
		m_lowHealthSetting = setting;
		m_lowHealthFlash = m_flashManager.AddOrUpdateFlash(setting, m_lowHealthFlash);
	}

	public void DoDestroyed()
	{
		m_isDestroyed = true;
		if (m_lowHealthFlash != null)
		{
			m_flashManager.RemoveFlash(m_lowHealthFlash);
			m_lowHealthFlash = null;
			m_lowHealthSetting = null;
		}
		m_destroyedFlash = m_flashManager.AddOrUpdateFlash(GetCatalogue().GetDestroyedSetting(), m_destroyedFlash);
	}

	/// <summary>
	/// Ends the low-health and destroyed flashes. Safe to call every frame.
	/// </summary>
	public void ReturnToNormal()
	{
		m_isDestroyed = false;
		if (m_lowHealthFlash != null)
		{
			m_flashManager.RemoveFlash(m_lowHealthFlash);
			m_lowHealthFlash = null;
			m_lowHealthSetting = null;
		}
		if (m_destroyedFlash != null)
		{
			m_flashManager.RemoveFlash(m_destroyedFlash);
			m_destroyedFlash = null;
		}
	}

	/// <summary>
	/// Keeps the irradiated state showing; addFlashes also keeps the being-irradiated flash going.
	/// </summary>
	public void DoRadiationDamage(bool addFlashes)
	{
		m_irradiatedFlash = m_flashManager.AddOrUpdateFlash(GetCatalogue().GetIrradiatedState(), m_irradiatedFlash);
		if (addFlashes)
		{
			m_beingIrradiatedFlash = m_flashManager.AddOrUpdateFlash(GetCatalogue().GetBeingIrradiatedFlash(), m_beingIrradiatedFlash);
		}
	}

	public void ResetIrradiated()
	{
		if (m_irradiatedFlash != null)
		{
			m_flashManager.RemoveFlash(m_irradiatedFlash);
			m_irradiatedFlash = null;
		}
		if (m_beingIrradiatedFlash != null)
		{
			m_flashManager.RemoveFlash(m_beingIrradiatedFlash);
			m_beingIrradiatedFlash = null;
		}
	}

	/// <summary>
	/// Called every frame of oxygen damage; the flash ends by its own duration once calls stop.
	/// </summary>
	public void DoOxygenDamageFlash()
	{
		m_oxygenFlash = m_flashManager.AddOrUpdateFlash(GetCatalogue().GetOxygenDamageFlash(), m_oxygenFlash);
	}

	public void SetFrozenDeadFlash(bool on)
	{
		if (on)
		{
			m_frozenDeadFlash = m_flashManager.AddOrUpdateFlash(GetCatalogue().GetFrozenDeathFlash(), m_frozenDeadFlash);
		}
		else if (m_frozenDeadFlash != null)
		{
			m_flashManager.RemoveFlash(m_frozenDeadFlash);
			m_frozenDeadFlash = null;
		}
	}

	public void StartHealingFlash()
	{
		m_healingFlash = m_flashManager.AddOrUpdateFlash(GetCatalogue().GetHealingFlash(), m_healingFlash);
	}

	/// <summary>
	/// immediate cuts the healing flash off and plays the heal-complete flash; otherwise the
	/// healing flash fades out over a second.
	/// </summary>
	public void StopHealingFlash(bool immediate)
	{
		if (m_healingFlash != null)
		{
			if (immediate)
			{
				m_flashManager.RemoveFlash(m_healingFlash);
			}
			else
			{
				m_flashManager.FadeExistingFlash(m_healingFlash, 1f, 1f);
			}
			m_healingFlash = null;
		}
		if (immediate)
		{
			m_flashManager.AddOrUpdateFlash(GetCatalogue().GetHealCompleteFlash(), null);
		}
	}
}
