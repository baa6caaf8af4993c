/*
 * Owns the ship's cameras and one current CameraMode, keeping only the matching camera active.
 * Zoom, pan and accelerometer input are forwarded to the current camera. Awake wires each camera's
 * zoom events into a chain: close-up, interior, then landed or orbit levels 01 to 04. Pan motion
 * is also stored and returned to Cinemachine through its global input-axis delegate.
 * ToggleInternalExternal jumps between the interior and an exterior view, and picks the landed
 * camera while the ship is landed, taking off or landing.
 */
using Cinemachine;
using JalreFen;
using UnityEngine;

public class ShipCameraController : MonoBehaviour
{
	[SerializeField]
	private ShipCamera m_interiorCameraCloseUp;
	[SerializeField]
	private ShipCamera m_interiorCamera;
	[SerializeField]
	private ShipCamera m_exteriorCameraLanded;
	[SerializeField]
	private ShipCamera m_exteriorCameraOrbit01;
	[SerializeField]
	private ShipCamera m_exteriorCameraOrbit02;
	[SerializeField]
	private ShipCamera m_exteriorCameraOrbit03;
	[SerializeField]
	private ShipCamera m_exteriorCameraOrbit04;
	[SerializeField]
	private ShipCamera m_targetingModeCamera;
	[SerializeField]
	private ShipCamera m_hyperJumpCamera;
	[SerializeField]
	private float m_panSpeedNormalised = 0.3f;
	[SerializeField]
	private float m_panVelocityDamp;
	[SerializeField]
	private float m_panApplyVelocityThreshold;
	[SerializeField]
	private CinemachineSmoothPath m_aimPath;
	/// <summary>
	/// Defaults to Interior, the first enum value, which Awake's SetCameraMode call sees as the
	/// previous mode.
	/// </summary>
	private ShipCameraController.CameraMode m_mode;
	/// <summary>
	/// The orbit mode to return to when toggling back outside.
	/// </summary>
	private ShipCameraController.CameraMode m_lastToggleMode;
	private Vector2 m_currentMotion;
	private int m_previousCameraIndexExternal;

	private void Awake()
	{
		// Replaces Cinemachine's global axis reader, so Cinemachine cameras read their axes from
		// this controller. Whichever assignment runs last wins.
		CinemachineCore.GetInputAxis = new CinemachineCore.AxisInputDelegate(this.GetInputAxis);
		this.SetCameraMode(ShipCameraController.CameraMode.Interior);
		this.m_interiorCameraCloseUp.OnShiftCameraLevelOut += delegate()
		{
			this.SetCameraMode(ShipCameraController.CameraMode.Interior);
		};
		this.m_interiorCamera.OnShiftCameraLevelIn += delegate()
		{
			this.SetCameraMode(ShipCameraController.CameraMode.InteriorCloseUp);
		};
		this.m_interiorCamera.OnShiftCameraLevelOut += delegate()
		{
			// Stepping out from the interior goes to the landed camera in the three ground states,
			// otherwise to orbit level 01.
			PlayerShipMotionControl.CurrentShipState currentState = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState();
			if (currentState == PlayerShipMotionControl.CurrentShipState.Landed || currentState == PlayerShipMotionControl.CurrentShipState.TakingOff || currentState == PlayerShipMotionControl.CurrentShipState.Landing)
			{
				this.SetCameraMode(ShipCameraController.CameraMode.ExteriorLanded);
				return;
			}
			this.SetCameraMode(ShipCameraController.CameraMode.Exterior01);
		};
		// The landed camera only has an inward step, and level 04 only has an inward step, so
		// zooming out from either does nothing.
		this.m_exteriorCameraLanded.OnShiftCameraLevelIn += delegate()
		{
			this.SetCameraMode(ShipCameraController.CameraMode.Interior);
		};
		this.m_exteriorCameraOrbit01.OnShiftCameraLevelIn += delegate()
		{
			this.SetCameraMode(ShipCameraController.CameraMode.Interior);
		};
		this.m_exteriorCameraOrbit01.OnShiftCameraLevelOut += delegate()
		{
			this.SetCameraMode(ShipCameraController.CameraMode.Exterior02);
		};
		this.m_exteriorCameraOrbit02.OnShiftCameraLevelIn += delegate()
		{
			this.SetCameraMode(ShipCameraController.CameraMode.Exterior01);
		};
		this.m_exteriorCameraOrbit02.OnShiftCameraLevelOut += delegate()
		{
			this.SetCameraMode(ShipCameraController.CameraMode.Exterior03);
		};
		this.m_exteriorCameraOrbit03.OnShiftCameraLevelIn += delegate()
		{
			this.SetCameraMode(ShipCameraController.CameraMode.Exterior02);
		};
		this.m_exteriorCameraOrbit03.OnShiftCameraLevelOut += delegate()
		{
			this.SetCameraMode(ShipCameraController.CameraMode.Exterior04);
		};
		this.m_exteriorCameraOrbit04.OnShiftCameraLevelIn += delegate()
		{
			this.SetCameraMode(ShipCameraController.CameraMode.Exterior03);
		};
	}

	public void SetZoom(float zoomDelta)
	{
		this.GetCurrentCamera().OnZoomInput(zoomDelta);
	}

	public void SetAccelerometerInputAxis(Vector2 motion)
	{
		this.GetCurrentCamera().OnAccelerometerInput(motion);
	}

	public void SetCameraInputAxis(Vector2 motion)
	{
		// Stored for GetInputAxis and GetCurrentMotion as well as forwarded.
		this.m_currentMotion = motion;
		this.GetCurrentCamera().OnPanInput(motion);
	}

	private float GetInputAxis(string axisName)
	{
		// Close-up mode returns zero on every axis, so Cinemachine input does not move anything
		// there.
		if (this.m_mode == ShipCameraController.CameraMode.InteriorCloseUp)
		{
			return 0f;
		}
		// Any name other than "Mouse X", such as "Mouse Y", gets the vertical motion.
		if (axisName == "Mouse X")
		{
			return this.m_currentMotion.x;
		}
		return this.m_currentMotion.y;
	}

	public bool IsExterior()
	{
		return this.m_mode == ShipCameraController.CameraMode.ExteriorLanded || this.m_mode == ShipCameraController.CameraMode.Exterior01 || this.m_mode == ShipCameraController.CameraMode.Exterior02 || this.m_mode == ShipCameraController.CameraMode.Exterior03 || this.m_mode == ShipCameraController.CameraMode.Exterior04;
	}

	public bool IsInterior()
	{
		return this.m_mode == ShipCameraController.CameraMode.Interior || this.m_mode == ShipCameraController.CameraMode.InteriorCloseUp;
	}

	public void ToggleInternalExternal()
	{
		if (this.IsExterior() || this.m_mode == ShipCameraController.CameraMode.InteriorCloseUp)
		{
			ShipCameraController.CameraMode mode = this.m_mode;
			// The orbit level must be recorded after SetCameraMode, because SetCameraMode resets
			// m_lastToggleMode to Exterior02. The landed camera and close-up record Exterior02.
			this.SetCameraMode(ShipCameraController.CameraMode.Interior);
			if (mode == ShipCameraController.CameraMode.Exterior01 || mode == ShipCameraController.CameraMode.Exterior02 || mode == ShipCameraController.CameraMode.Exterior03 || mode == ShipCameraController.CameraMode.Exterior04)
			{
				this.m_lastToggleMode = mode;
				return;
			}
			this.m_lastToggleMode = ShipCameraController.CameraMode.Exterior02;
			return;
		}
		else if (this.IsInterior())
		{
			// Tagging and hyperjump modes are neither interior nor exterior, so the toggle does
			// nothing in them.
			PlayerShipMotionControl.CurrentShipState currentState = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState();
			if (currentState == PlayerShipMotionControl.CurrentShipState.Landed || currentState == PlayerShipMotionControl.CurrentShipState.TakingOff || currentState == PlayerShipMotionControl.CurrentShipState.Landing)
			{
				this.SetCameraMode(ShipCameraController.CameraMode.ExteriorLanded);
				return;
			}
			if (this.m_lastToggleMode == ShipCameraController.CameraMode.Exterior01 || this.m_lastToggleMode == ShipCameraController.CameraMode.Exterior02 || this.m_lastToggleMode == ShipCameraController.CameraMode.Exterior03 || this.m_lastToggleMode == ShipCameraController.CameraMode.Exterior04)
			{
				this.SetCameraMode(this.m_lastToggleMode);
				return;
			}
			this.SetCameraMode(ShipCameraController.CameraMode.Exterior02);
		}
	}

	public Vector2 GetCurrentMotion()
	{
		return this.m_currentMotion;
	}

	public ShipCameraController.CameraMode GetMode()
	{
		return this.m_mode;
	}

	/// <summary>
	/// Returns null for a value outside the enum.
	/// </summary>
	public ShipCamera GetCurrentCamera()
	{
		switch (this.m_mode)
		{
		case ShipCameraController.CameraMode.ExteriorLanded:
			return this.m_exteriorCameraLanded;
		case ShipCameraController.CameraMode.Exterior01:
			return this.m_exteriorCameraOrbit01;
		case ShipCameraController.CameraMode.Exterior02:
			return this.m_exteriorCameraOrbit02;
		case ShipCameraController.CameraMode.Exterior03:
			return this.m_exteriorCameraOrbit03;
		case ShipCameraController.CameraMode.Exterior04:
			return this.m_exteriorCameraOrbit04;
		case ShipCameraController.CameraMode.Interior:
			return this.m_interiorCamera;
		case ShipCameraController.CameraMode.TaggingMode:
			return this.m_targetingModeCamera;
		case ShipCameraController.CameraMode.Hyperjump:
			return this.m_hyperJumpCamera;
		case ShipCameraController.CameraMode.InteriorCloseUp:
			return this.m_interiorCameraCloseUp;
		default:
			return null;
		}
	}

	public void SetCameraMode(ShipCameraController.CameraMode mode)
	{
		// The previous mode decides whether orbit level 01 inherits the view.
		ShipCameraController.CameraMode mode2 = this.m_mode;
		this.m_mode = mode;
		this.m_interiorCamera.SetCameraActive(this.m_mode == ShipCameraController.CameraMode.Interior, false);
		this.m_interiorCameraCloseUp.SetCameraActive(this.m_mode == ShipCameraController.CameraMode.InteriorCloseUp, false);
		this.m_exteriorCameraLanded.SetCameraActive(this.m_mode == ShipCameraController.CameraMode.ExteriorLanded, false);
		// Level 01 inherits only when coming from another orbit level, so entering it from inside
		// keeps its own angles. Levels 02 to 04 and the targeting camera always inherit on
		// activation. The interior, close-up, landed and hyperjump cameras never do.
		this.m_exteriorCameraOrbit01.SetCameraActive(this.m_mode == ShipCameraController.CameraMode.Exterior01, mode2 == ShipCameraController.CameraMode.Exterior02 || mode2 == ShipCameraController.CameraMode.Exterior03 || mode2 == ShipCameraController.CameraMode.Exterior04);
		this.m_exteriorCameraOrbit02.SetCameraActive(this.m_mode == ShipCameraController.CameraMode.Exterior02, true);
		this.m_exteriorCameraOrbit03.SetCameraActive(this.m_mode == ShipCameraController.CameraMode.Exterior03, true);
		this.m_exteriorCameraOrbit04.SetCameraActive(this.m_mode == ShipCameraController.CameraMode.Exterior04, true);
		this.m_targetingModeCamera.SetCameraActive(this.m_mode == ShipCameraController.CameraMode.TaggingMode, true);
		this.m_hyperJumpCamera.SetCameraActive(this.m_mode == ShipCameraController.CameraMode.Hyperjump, false);
		// Every mode change resets this, so a remembered orbit level survives only across a direct
		// toggle in and back out.
		this.m_lastToggleMode = ShipCameraController.CameraMode.Exterior02;
	}

	/// <summary>
	/// Interior is value 0, the default for new fields.
	/// </summary>
	public enum CameraMode
	{
		Interior,
		InteriorCloseUp,
		ExteriorLanded,
		Exterior01,
		Exterior02,
		Exterior03,
		Exterior04,
		TaggingMode,
		Hyperjump
	}
}
