/*
 * Base component for the cameras that ShipCameraController switches between. A camera is activated
 * by toggling its GameObject, optionally after the InheritPosition hook lets a subclass take over
 * the current view. The input hooks do nothing by default except zoom. Zoom raises level-in or
 * level-out events that the controller uses to change mode.
 */
using System;
using UnityEngine;

public class ShipCamera : MonoBehaviour
{
	[SerializeField]
	private CameraLayerSettingsHolder m_cameraLayerSettings;
	[SerializeField]
	private int m_zoomLevelValue = -1;
	private bool m_returnToEnabled = true;

	public event Action OnShiftCameraLevelIn;

	public event Action OnShiftCameraLevelOut;

	public int GetZoomLevelIndex()
	{
		return this.m_zoomLevelValue;
	}

	public void SetCameraActive(bool active, bool inheritPosition)
	{
		if (active && inheritPosition)
		{
			// Runs before activation, so a subclass's OnEnable already sees the inherited state.
			this.InheritPosition();
		}
		base.gameObject.SetActive(active);
	}

	public bool GetReturnToEnabled()
	{
		return this.m_returnToEnabled;
	}

	public void SetReturnToEnabled(bool enabled)
	{
		this.m_returnToEnabled = enabled;
	}

	public CameraLayerSettingsHolder GetLayerSettings()
	{
		return this.m_cameraLayerSettings;
	}

	protected virtual void InheritPosition()
	{
	}

	public virtual void OnAccelerometerInput(Vector2 motion)
	{
	}

	public virtual void OnPanInput(Vector2 motion)
	{
	}

	public virtual void OnZoomInput(float delta)
	{
		// Positive delta steps in and negative steps out. Zero, or having no subscriber, does
		// nothing.
		if (delta > 0f)
		{
			if (this.OnShiftCameraLevelIn != null)
			{
				this.OnShiftCameraLevelIn();
				return;
			}
		}
		else if (delta < 0f && this.OnShiftCameraLevelOut != null)
		{
			this.OnShiftCameraLevelOut();
		}
	}
}
