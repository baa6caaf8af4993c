/*
 * Moves an on-screen cursor with the gamepad so the player can point at and press world UI
 * selectables while giving orders. Entering the input stack adds a time modifier, switches the
 * camera to interior and turns on movement mode; leaving undoes the modifier and the mode. The
 * left stick either slides the cursor with acceleration or, on digital repeats, jumps it to the
 * nearest selectable in that direction. Every LateUpdate, the cursor follows a linked character, a
 * linked selectable or a nearby magnet, is placed on the UI camera, and re-runs the hit test once
 * the stick has moved it. The confirm and hotkey buttons press the current target, and releasing
 * clicks it only if the cursor is still on the pressed item.
 */
using Common;
using UnityEngine;

public class UIInteractionFilterGiveOrdersGamepad : UIInteractionFilter
{
	[SerializeField]
	private GameObject m_cursorUIItem;

	[SerializeField]
	private UIInteractionFilterMask m_interactionMask;

	[SerializeField]
	private float m_magnetSpeedIncrease = 0.5f;

	[SerializeField]
	private float m_magnetMoveSpeedMax = 30f;

	[SerializeField]
	private float m_maxLinkLength = 25f;

	[SerializeField]
	private float m_maxMagnetSize = 50f;

	/// <summary>
	/// Cursor speeds in screen pixels per second. The stick lerps from the min to the max speed as
	/// acceleration rises from 0 to 1.
	/// </summary>
	[SerializeField]
	private float m_cursorMaxSpeed1080 = 400f;

	[SerializeField]
	private float m_cursorMinSpeed1080 = 200f;

	/// <summary>
	/// Acceleration gained per real second while the analog stick is outside the dead zone. At 1,
	/// full speed is reached after one second.
	/// </summary>
	[SerializeField]
	private float m_accelerationSpeed = 1f;

	[SerializeField]
	private float m_analogueDeadZone = 0.1f;

	[SerializeField]
	private float m_switchSpeedMultiplier = 0.5f;

	[SerializeField]
	private float m_ps4SpeedMultiplier = 0.8f;

	[SerializeField]
	private float m_xboxSpeedMultiplier = 0.8f;

	[SerializeField]
	private GameSpeedTimeManager.TimeModifier m_timeModifierWhileGivingOrder;

	/// <summary>
	/// Character the cursor stays attached to, with the cursor's screen offset from it. The link is
	/// dropped once the stick pushes the offset past m_maxLinkLength.
	/// </summary>
	private CharacterAvatar m_currentlyPointedAtCharacter;

	private Vector3 m_currentlyPointedAtCharacterOffset;

	private UISelectable m_currentlyPointedAt;

	private Vector3 m_currentlyPointedAtOffset;

	/// <summary>
	/// Cursor position in screen pixels. It is the source for the hit test, the jump search and the
	/// magnet search, and DoMove projects it onto the UI camera.
	/// </summary>
	private Vector3 m_currentScreenSpacePosition;

	private UISelectable m_currentMagnet;

	/// <summary>
	/// Cursor minus magnet screen position, so its negation points from the cursor toward the
	/// magnet.
	/// </summary>
	private Vector3 m_currentMagnetOffset;

	private float m_timeSincePressed;

	/// <summary>
	/// Pull strength from 0 to 1. LateUpdate raises it over time, and moving the stick away from
	/// the magnet resets it to 0.
	/// </summary>
	private float m_magnetStrength;

	/// <summary>
	/// Set only by analog movement. Jumps and hotkeys clear it, so the target they picked is not
	/// replaced by a hit test at the cursor.
	/// </summary>
	private bool m_hasMovedSincePoint;

	private bool m_actionIsPressedDown;

	private UISelectable m_currentTarget;

	/// <summary>
	/// Item that received PressDown and still awaits PressUp or Release.
	/// </summary>
	private UISelectable m_currentlyPressedDown;

	private UISelectable.InteractionData m_currentInteractionData;

	private float m_currentAcceleration;

	public override void OnEnterInputStack()
	{
		// Starts attached to the selected crew character with zero offset, so the first DoMagnet
		// puts the cursor on that character.
		m_currentlyPointedAtCharacter = JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter();
		m_currentlyPointedAtCharacterOffset = Vector3.zero;
		m_currentlyPointedAt = null;
		m_currentlyPointedAtOffset = Vector3.zero;
		m_currentMagnet = null;
		m_currentMagnetOffset = Vector3.zero;
		m_timeSincePressed = float.MaxValue;
		m_magnetStrength = 0f;
		m_hasMovedSincePoint = false;
		m_actionIsPressedDown = false;
		m_actionIsPressedDown = false;
		m_currentTarget = null;
		m_currentlyPressedDown = null;
		m_currentInteractionData = null;
		// Places the cursor and its UI item before the item is activated, so it does not first
		// appear at a stale position.
		DoMagnet();
		DoMove();
		m_cursorUIItem.CustomActivate(isActive: true);
		// Removed again in OnLeaveInputStack, so the slowdown lasts only while this filter is on
		// the stack.
		JalreFen.Singleton<GameSpeedTimeManager>.Instance.AddTimeModifier(m_timeModifierWhileGivingOrder);
		ShipCameraController cameraController = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCameraController();
		if (cameraController.IsExterior())
		{
			cameraController.SetCameraMode(ShipCameraController.CameraMode.Interior);
		}
		JalreFen.Singleton<ContextControl>.Instance.SetIsInMovementMode(isInMovementMode: true);
	}

	public override void OnLeaveInputStack()
	{
		if (m_currentTarget != null)
		{
			m_currentTarget.HoverOff();
		}
		m_cursorUIItem.CustomActivate(isActive: false);
		JalreFen.Singleton<GameSpeedTimeManager>.Instance.RemoveTimeModifier(m_timeModifierWhileGivingOrder);
		JalreFen.Singleton<ContextControl>.Instance.SetIsInMovementMode(isInMovementMode: false);
	}

	private float ConvertSpeed(float speed)
	{
		// Returns the speed unchanged, so the configured values are applied directly as screen
		// pixels.
		return speed;
	}

	public override UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
	{
		if (axisInput.m_axis == UIInteractionStack.StandardAxis.LeftStick || axisInput.m_axis == UIInteractionStack.StandardAxis.LeftStickAnalogOnly || axisInput.m_axis == UIInteractionStack.StandardAxis.LeftStickDigitalOnly)
		{
			// Converts the frame time to real seconds so the cursor keeps its speed under the
			// slowed game time, and yields 0 while paused. Example: deltaTime 0.005 at timeScale
			// 0.25 gives 0.02.
			float unscaledDelta = ((Time.timeScale == 0f) ? 0f : (Time.deltaTime / Time.timeScale));
			if (axisInput.m_axis == UIInteractionStack.StandardAxis.LeftStickAnalogOnly)
			{
				Vector3 movement = Vector3.zero;
				if (axisInput.m_axisValue.magnitude > m_analogueDeadZone)
				{
					m_hasMovedSincePoint = true;
					m_currentAcceleration += unscaledDelta * m_accelerationSpeed;
					if (m_currentAcceleration > 1f)
					{
						m_currentAcceleration = 1f;
					}
					// Example: stick at full tilt, acceleration 0.5 and a 0.02 s frame give speed
					// lerp(200, 400, 0.5) = 300, so the cursor moves 6 pixels.
					movement = axisInput.m_axisValue * unscaledDelta * ConvertSpeed(Mathf.Lerp(m_cursorMinSpeed1080, m_cursorMaxSpeed1080, m_currentAcceleration));
				}
				else
				{
					m_currentAcceleration = 0f;
				}
				// All three offsets move with the cursor, so whichever anchor DoMagnet follows
				// next frame keeps the cursor where the stick put it.
				m_currentlyPointedAtCharacterOffset += movement;
				m_currentlyPointedAtOffset += movement;
				m_currentMagnetOffset += movement;
				// A move of more than 0.2 pixels that does not head toward the magnet (dot product
				// at most 0.2) drops the pull to 0. The player can then leave a magnet without
				// being dragged back.
				if (movement.magnitude > 0.2f && Vector3.Dot(movement.normalized, -m_currentMagnetOffset.normalized) < 0.2f)
				{
					m_magnetStrength = 0f;
				}
				m_currentScreenSpacePosition += movement;
				// Past 25 pixels from the anchor, the cursor stops following the character or
				// selectable and moves freely.
				if (m_currentlyPointedAtCharacter != null && m_currentlyPointedAtCharacterOffset.magnitude > m_maxLinkLength)
				{
					m_currentlyPointedAtCharacter = null;
				}
				if (m_currentlyPointedAt != null && m_currentlyPointedAtOffset.magnitude > m_maxLinkLength)
				{
					m_currentlyPointedAt = null;
				}
			}
			// Digital repeats reset acceleration so the next analog move starts slow again.
			if (axisInput.m_axis == UIInteractionStack.StandardAxis.LeftStickDigitalOnly && axisInput.m_axisValueRepeat)
			{
				m_currentAcceleration = 0f;
				DoJump(axisInput.m_axisValueDigital);
			}
			// Every left-stick event is consumed here, even if it causes no move or jump.
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		return UIInteractionStack.EventResponse.PassEventThrough;
	}

	private void DoJump(Vector2Int direction)
	{
		Camera mainCamera = JalreFen.Singleton<ContextControl>.Instance.GetMainCamera();
		System.Collections.Generic.List<UISelectable> allSelectable = m_interactionMask.GetAllSelectable();
		Vector3 jumpDirection = new Vector3(direction.x, direction.y);
		float bestDistance = float.MaxValue;
		UISelectable bestSelectable = null;
		Vector3 bestWorldPosition = Vector3.zero;
		Vector3 bestScreenPosition = Vector3.zero;
		// Threshold that a candidate's direction must beat. After each pick it becomes min(0.85,
		// that pick's alignment), so later candidates must also be at least this well aligned to
		// replace it.
		float minAlignment = 0.5f;
		foreach (UISelectable item in allSelectable)
		{
			// Skips the item already pointed at or targeted, so repeated jumps always leave the
			// current item, and also skips disabled and excluded items.
			if (!(item != m_currentlyPointedAt) || !(item != m_currentTarget) || !item.IsInteractionEnabled() || item.ExcludeFromDirectionalSearches())
			{
				continue;
			}
			Vector3 screenPosition = mainCamera.WorldToScreenPoint(item.transform.position);
			Vector3 toTarget = screenPosition - m_currentScreenSpacePosition;
			// Depth from WorldToScreenPoint is ignored, so distance and direction are measured on
			// the screen plane only.
			toTarget.z = 0f;
			float alignment = Vector3.Dot(toTarget.normalized, jumpDirection);
			// Example: jumping right from the cursor, an item at (100, 10) aligns about 0.995 and
			// sets the threshold to 0.85. A closer item at (50, 40) aligns only 50/64 ≈ 0.78 and
			// is rejected.
			if (alignment > minAlignment && toTarget.magnitude < bestDistance)
			{
				bestScreenPosition = screenPosition;
				bestWorldPosition = item.transform.position;
				bestDistance = toTarget.magnitude;
				bestSelectable = item;
				minAlignment = Mathf.Min(0.85f, alignment);
			}
		}
		if (bestSelectable != null)
		{
			m_currentlyPointedAtCharacter = null;
			m_currentScreenSpacePosition = bestScreenPosition;
			m_currentlyPointedAtOffset = Vector3.zero;
			m_hasMovedSincePoint = false;
			m_currentMagnet = null;
			SwitchToPointAt(bestSelectable, new UISelectable.InteractionData(bestWorldPosition));
			// Set after SwitchToPointAt, because that call clears m_currentlyPointedAt when the
			// target changes.
			m_currentlyPointedAt = bestSelectable;
		}
	}

	public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
	{
		if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.ConfirmButton)
		{
			if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
			{
				// Remembers the item under the cursor at press time. Moving off it before release
				// turns the release into a cancel.
				m_actionIsPressedDown = true;
				if (m_currentTarget != null)
				{
					m_currentlyPressedDown = m_currentTarget;
					m_currentlyPressedDown.PressDown(m_currentInteractionData);
				}
			}
			if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
			{
				// Release on the same item as the press completes the click with PressUp.
				// Otherwise the pressed item gets Release, which does not click. With nothing
				// pressed, both branches only reset state.
				if (m_currentTarget == m_currentlyPressedDown)
				{
					if (m_currentlyPressedDown != null)
					{
						m_currentlyPressedDown.PressUp(m_currentInteractionData);
					}
					m_currentlyPressedDown = null;
				}
				else
				{
					if (m_currentlyPressedDown != null)
					{
						m_currentlyPressedDown.Release();
					}
					m_currentlyPressedDown = null;
				}
				m_actionIsPressedDown = false;
			}
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.TopActionButton || buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.ClickRightStick)
		{
			// Held repeats are consumed without starting another search or press.
			if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Held)
			{
				return UIInteractionStack.EventResponse.BlockEventPass;
			}
			System.Collections.Generic.List<UISelectable> allSelectable = m_interactionMask.GetAllSelectable();
			InteractiveItemUISelectable hotkeyItem = null;
			// Takes the first enabled InteractiveItemUISelectable whose hotkey list contains this
			// button. Later matches are ignored.
			foreach (UISelectable item in allSelectable)
			{
				if (item is InteractiveItemUISelectable && item.IsInteractionEnabled())
				{
					InteractiveItemUISelectable candidate = (InteractiveItemUISelectable)item;
					UIInteractionStack.PressedButton[] hotkeyButtons = candidate.GetHotkeyButtons();
					foreach (UIInteractionStack.PressedButton hotkeyButton in hotkeyButtons)
					{
						if (hotkeyButton == buttonEvent.m_buttonPressed)
						{
							hotkeyItem = candidate;
							break;
						}
					}
				}
				if (hotkeyItem != null)
				{
					break;
				}
			}
			if (hotkeyItem != null)
			{
				if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
				{
					Camera mainCamera = JalreFen.Singleton<ContextControl>.Instance.GetMainCamera();
					// A hotkey moves the cursor onto the item and presses it at once. The jump
					// fields are reset so LateUpdate keeps that item as the target.
					SwitchToPointAt(hotkeyItem, new UISelectable.InteractionData(hotkeyItem.transform.position));
					Vector3 screenPosition = mainCamera.WorldToScreenPoint(hotkeyItem.transform.position);
					m_currentScreenSpacePosition = screenPosition;
					m_currentlyPointedAtCharacter = null;
					m_hasMovedSincePoint = false;
					m_currentlyPointedAtOffset = Vector3.zero;
					if (m_currentTarget != null)
					{
						m_currentlyPressedDown = m_currentTarget;
						m_currentlyPressedDown.PressDown(m_currentInteractionData);
					}
					m_actionIsPressedDown = true;
				}
				if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release)
				{
					// Only completes the click if the hotkey item is still the pressed one. A
					// press moved elsewhere or cancelled is simply forgotten.
					if (hotkeyItem == m_currentlyPressedDown && m_currentlyPressedDown != null)
					{
						m_currentlyPressedDown.PressUp(m_currentInteractionData);
					}
					m_currentlyPressedDown = null;
					m_actionIsPressedDown = false;
				}
			}
			return UIInteractionStack.EventResponse.BlockEventPass;
		}
		// Start and the right trigger reach lower filters. Every other button stops here.
		if (buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.StartButton || buttonEvent.m_buttonPressed == UIInteractionStack.PressedButton.RightTriggerDigital)
		{
			return UIInteractionStack.EventResponse.PassEventThrough;
		}
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	private void DoMagnet()
	{
		float unscaledDelta = ((Time.timeScale == 0f) ? 0f : (Time.deltaTime / Time.timeScale));
		Camera mainCamera = JalreFen.Singleton<ContextControl>.Instance.GetMainCamera();
		// The magnet is searched every frame, but it only moves the cursor when neither a
		// character nor a selectable link is active. Those links take priority, in that order.
		FindBestMagnet();
		if (m_currentlyPointedAtCharacter != null)
		{
			Vector3 characterScreenPosition = mainCamera.WorldToScreenPoint(m_currentlyPointedAtCharacter.transform.position);
			// The cursor tracks the character's current screen position, so it follows the
			// character as the character or camera moves.
			m_currentScreenSpacePosition = characterScreenPosition + m_currentlyPointedAtCharacterOffset;
		}
		else if (m_currentlyPointedAt != null)
		{
			Vector3 targetScreenPosition = mainCamera.WorldToScreenPoint(m_currentlyPointedAt.transform.position);
			m_currentScreenSpacePosition = targetScreenPosition + m_currentlyPointedAtOffset;
		}
		else
		{
			// With no link and no magnet within range, the cursor keeps its position.
			if (!(m_currentMagnet != null))
			{
				return;
			}
			Vector3 magnetScreenPosition = mainCamera.WorldToScreenPoint(m_currentMagnet.transform.position);
			m_currentScreenSpacePosition = magnetScreenPosition + m_currentMagnetOffset;
			// This equals -m_currentMagnetOffset, the vector from the cursor to the magnet.
			Vector3 toMagnet = magnetScreenPosition - m_currentScreenSpacePosition;
			if (toMagnet.magnitude > 0f)
			{
				// Moves a fraction of the remaining distance each frame. Example: strength 1, a
				// 0.02 s frame and speed 30 give 0.6, so a 10 pixel gap shrinks to 4.
				Vector3 pull = toMagnet * m_magnetStrength * unscaledDelta * ConvertSpeed(m_magnetMoveSpeedMax);
				m_currentScreenSpacePosition += pull;
				m_currentMagnetOffset = m_currentScreenSpacePosition - magnetScreenPosition;
			}
		}
	}

	private void FindBestMagnet()
	{
		Camera mainCamera = JalreFen.Singleton<ContextControl>.Instance.GetMainCamera();
		System.Collections.Generic.List<UISelectable> allSelectable = m_interactionMask.GetAllSelectable();
		UISelectable bestMagnet = null;
		// Only items strictly closer than m_maxMagnetSize (50 pixels) count, and the nearest wins.
		float bestDistance = m_maxMagnetSize;
		foreach (UISelectable item in allSelectable)
		{
			if (item.IsInteractionEnabled() && !item.ExcludeFromDirectionalSearches())
			{
				Vector3 screenPosition = mainCamera.WorldToScreenPoint(item.transform.position);
				Vector3 toTarget = screenPosition - m_currentScreenSpacePosition;
				toTarget.z = 0f;
				if (toTarget.magnitude < bestDistance)
				{
					bestDistance = toTarget.magnitude;
					bestMagnet = item;
				}
			}
		}
		if (bestMagnet != null)
		{
			m_currentMagnet = bestMagnet;
			Vector3 magnetScreenPosition = mainCamera.WorldToScreenPoint(bestMagnet.transform.position);
			// The offset is recomputed from the current cursor, so changing magnets does not move
			// the cursor.
			m_currentMagnetOffset = m_currentScreenSpacePosition - magnetScreenPosition;
		}
		else
		{
			m_currentMagnet = null;
		}
	}

	private void DoMove()
	{
		Vector3 position = JalreFen.Singleton<ContextControl>.Instance.GetMainUICamera().ScreenToWorldPoint(m_currentScreenSpacePosition);
		// Flattens the cursor item onto z = 0 after the UI camera projection.
		position.z = 0f;
		m_cursorUIItem.transform.position = position;
	}

	private void ChangeFocus()
	{
		// A miss passes null, which hovers off the previous target and clears m_currentTarget.
		UIInteractionFilterMask.PointInteraction pointInteraction = m_interactionMask.GetPointInteraction(m_currentScreenSpacePosition);
		UISelectable piSelectable = null;
		UISelectable.InteractionData uid = null;
		if (pointInteraction != null)
		{
			piSelectable = pointInteraction.m_selectable;
			uid = new UISelectable.InteractionData(pointInteraction);
		}
		SwitchToPointAt(piSelectable, uid);
	}

	private void SwitchToPointAt(UISelectable piSelectable, UISelectable.InteractionData uid)
	{
		// Moving onto another item cancels a pending press with Release, so a confirm release
		// cannot click an item it was not pressed on.
		if (m_currentlyPressedDown != null && piSelectable != m_currentlyPressedDown)
		{
			m_currentlyPressedDown.Release();
			m_currentlyPressedDown = null;
		}
		// These checks compare against the old m_currentTarget, before it is replaced below.
		if (m_currentlyPointedAt != null && piSelectable != m_currentTarget)
		{
			m_currentlyPointedAt = null;
		}
		if (m_currentMagnet != null && piSelectable != m_currentTarget && piSelectable != m_currentMagnet)
		{
			m_currentMagnet = null;
		}
		m_currentInteractionData = uid;
		// HoverOff and HoverOver fire only on a change of target, while Hovering fires on every
		// call that has a target.
		if (m_currentTarget != piSelectable)
		{
			if (m_currentTarget != null)
			{
				m_currentTarget.HoverOff();
			}
			m_currentTarget = piSelectable;
			if (m_currentTarget != null)
			{
				m_currentTarget.HoverOver(uid);
			}
		}
		if (m_currentTarget != null)
		{
			m_currentTarget.Hovering(uid);
		}
	}

	public override UIInteractionStack.EventResponse SendHighlightPass()
	{
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	private void LateUpdate()
	{
		float unscaledDelta = ((Time.timeScale == 0f) ? 0f : (Time.deltaTime / Time.timeScale));
		m_timeSincePressed += unscaledDelta;
		// At 0.5 per real second, the pull reaches full strength 2 seconds after its last reset.
		m_magnetStrength += unscaledDelta * m_magnetSpeedIncrease;
		if (m_magnetStrength > 1f)
		{
			m_magnetStrength = 1f;
		}
		// Order matters: the cursor position is settled first, then the UI item is placed, then
		// the hit test runs at that same position.
		DoMagnet();
		DoMove();
		if (m_hasMovedSincePoint)
		{
			ChangeFocus();
		}
	}
}
