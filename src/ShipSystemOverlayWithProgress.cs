/*
 * Drives a system's overlay, showing an alert hierarchy while idle and a repair hierarchy with a
 * radial bar while progress is reported. The setters only store state; Tick runs through
 * UpdateList while enabled and applies that state each frame, hiding everything whenever the
 * context turns system overlays off.
 */
using UnityEngine;

public class ShipSystemOverlayWithProgress : MonoBehaviour, UpdateList.ManualUpdateable
{
	[SerializeField]
	private SetActiveWrapper m_enabledHierarchy;
	[SerializeField]
	private SetActiveWrapper m_normalHierarchy;
	[SerializeField]
	private SetActiveWrapper m_isBeingRepairedHierarchy;
	[SerializeField]
	private tk2dRadialSprite m_progressBar;
	[SerializeField]
	private bool m_showAlert;
	private bool m_isEnabled;
	private bool m_isNormal;

	private void OnEnable()
	{
		UpdateList.RegisterUpdate(this);
	}

	private void OnDisable()
	{
		UpdateList.DeregisterUpdate(this);
	}

	public void SetEnabled(bool enabled)
	{
		if (enabled != m_isEnabled)
		{
			// A change of enabled state resets the overlay to its idle look.
			m_isNormal = true;
			m_isEnabled = enabled;
		}
	}

	public void SetProgress(float progress)
	{
		if (m_isNormal)
		{
			m_isNormal = false;
		}
		// The bar is inverted: progress 0.25 shows as 0.75 and drains towards empty as repair
		// completes.
		m_progressBar.SetValue(1f - Mathf.Clamp01(progress));
	}

	public void SetNotProgressing()
	{
		if (!m_isNormal)
		{
			m_isNormal = true;
		}
		m_progressBar.SetValue(1f);
	}

	public void Tick()
	{
		bool shouldShowSystemUIOverlays = JalreFen.Singleton<ContextControl>.Instance.GetShouldShowSystemUIOverlays();
		m_enabledHierarchy.SetActiveFast(m_isEnabled && shouldShowSystemUIOverlays);
		// The alert only shows when m_showAlert is set and no progress is being reported.
		m_normalHierarchy.SetActiveFast(m_isEnabled && m_showAlert && m_isNormal && shouldShowSystemUIOverlays);
		m_isBeingRepairedHierarchy.SetActiveFast(m_isEnabled && !m_isNormal && shouldShowSystemUIOverlays);
	}
}
