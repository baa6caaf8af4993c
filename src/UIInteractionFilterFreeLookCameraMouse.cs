/*
 * Drives a free-look camera from mouse and keyboard, blocking all button and mouse events on the
 * stack. Mouse delta feeds look, while the keyboard is polled directly in Update rather than
 * through the stack.
 */
using UnityEngine;

public class UIInteractionFilterFreeLookCameraMouse : UIInteractionFilter
{
	public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
	{
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	public override UIInteractionStack.EventResponse SendMouseEvent(UIInteractionStack.MouseStatusEvent statusEvent)
	{
		this.m_freeLook.AddToLookDelta(statusEvent.m_delta);
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	private void Update()
	{
		// Held keys add a step every frame: W, A, S, D, Q and E in local space, Space and Left
		// Ctrl in world space.
		if (Input.GetKey(KeyCode.W))
		{
			this.m_freeLook.AddToMoveDeltaLocal(Vector3.forward);
		}
		if (Input.GetKey(KeyCode.S))
		{
			this.m_freeLook.AddToMoveDeltaLocal(Vector3.back);
		}
		if (Input.GetKey(KeyCode.A))
		{
			this.m_freeLook.AddToMoveDeltaLocal(Vector3.left);
		}
		if (Input.GetKey(KeyCode.D))
		{
			this.m_freeLook.AddToMoveDeltaLocal(Vector3.right);
		}
		if (Input.GetKey(KeyCode.Space))
		{
			this.m_freeLook.AddToMoveDelta(Vector3.up);
		}
		if (Input.GetKey(KeyCode.LeftControl))
		{
			this.m_freeLook.AddToMoveDelta(Vector3.down);
		}
		if (Input.GetKey(KeyCode.Q))
		{
			this.m_freeLook.AddToMoveDeltaLocal(Vector3.up);
		}
		if (Input.GetKey(KeyCode.E))
		{
			this.m_freeLook.AddToMoveDeltaLocal(Vector3.down);
		}
		// The left and right arrows change field of view every frame while held; the down arrow
		// restores the default.
		if (Input.GetKey(KeyCode.RightArrow))
		{
			this.m_freeLook.IncrementFieldOfView();
		}
		if (Input.GetKey(KeyCode.LeftArrow))
		{
			this.m_freeLook.DecrementFieldOfView();
		}
		if (Input.GetKey(KeyCode.DownArrow))
		{
			this.m_freeLook.SetDefaultFieldOfView();
		}
		// Set every frame, so releasing Shift or Alt clears boost and slow.
		this.m_freeLook.SetBoosting(Input.GetKey(KeyCode.LeftShift));
		this.m_freeLook.SetSlow(Input.GetKey(KeyCode.LeftAlt));
		// GetKeyDown fires once per press, so these toggles do not repeat while the key is held.
		if (Input.GetKeyDown(KeyCode.R))
		{
			this.m_freeLook.ResetPosition();
		}
		if (Input.GetKeyDown(KeyCode.N))
		{
			this.m_freeLook.ToggleUI();
		}
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			this.m_freeLook.ToggleTrackingShip();
		}
	}

	[SerializeField]
	private FreeLookCamera m_freeLook;
}
