/*
 * Lets a controller draw on a pixel-art livery canvas with a virtual cursor. Axis events move a
 * world-space cursor that stays inside the rectangle between two corner transforms. The confirm
 * button turns into press, drag and release calls on the canvas. While the filter is on the input
 * stack, Update sends a hover every frame. Press and drag also carry the cursor's position scaled
 * to 0–1 as a texture coordinate.
 */
using UnityEngine;

public class UIFilterCanvasPixelArtEditor : UIInteractionFilter
{
	// Token: 0x0400C4B1 RID: 50353
	[SerializeField]
	private Transform m_centreTransform;

	// Token: 0x0400C4B2 RID: 50354
	[SerializeField]
	private Transform m_worldMin;

	// Token: 0x0400C4B3 RID: 50355
	[SerializeField]
	private Transform m_worldMax;

	// Token: 0x0400C4B4 RID: 50356
	[SerializeField]
	private CustomLiveryCanvas m_canvas;

	// Token: 0x0400C4B5 RID: 50357
	[SerializeField]
	private float m_movementSpeed;

	// Token: 0x0400C4B6 RID: 50358
	[SerializeField]
	private Vector2 m_pixelSize = new Vector2(64f, 32f);

	// Token: 0x0400C4B7 RID: 50359
	private Vector3 m_currentCursorPosition;

	// Token: 0x0400C4B8 RID: 50360
	private bool m_isActive;

	// Token: 0x0400C4B9 RID: 50361
	private bool m_isDown;

	// Token: 0x0600CEEF RID: 52975 RVA: 0x003E1BA7 File Offset: 0x003DFFA7
	private void Awake()
	{
		// The cursor starts at the centre transform and keeps that z value, since movement only
		// adds x and y.
		this.m_currentCursorPosition = this.m_centreTransform.position;
	}

	// Token: 0x0600CEF0 RID: 52976 RVA: 0x003E1BBC File Offset: 0x003DFFBC
	private void Update()
	{
		// A hover is sent only between OnEnterInputStack and OnLeaveInputStack, and it carries no
		// texture coordinate.
		if (this.m_isActive)
		{
			UISelectable.InteractionData interactionData = new UISelectable.InteractionData(this.m_currentCursorPosition);
			Debug.Log(this.m_currentCursorPosition);
			this.m_canvas.Hovering(interactionData);
		}
	}

	// Token: 0x0600CEF1 RID: 52977 RVA: 0x003E1BF8 File Offset: 0x003DFFF8
	private Vector2 GetTexCoord()
	{
		// InverseLerp clamps to the 0–1 range; with the minimum x at 0 and the maximum at 4, a
		// cursor at 1 gives u = 0.25.
		return new Vector2(Mathf.InverseLerp(this.m_worldMin.position.x, this.m_worldMax.position.x, this.m_currentCursorPosition.x), Mathf.InverseLerp(this.m_worldMin.position.y, this.m_worldMax.position.y, this.m_currentCursorPosition.y));
	}

	// Token: 0x0600CEF2 RID: 52978 RVA: 0x003E1C68 File Offset: 0x003E0068
	public override UIInteractionStack.EventResponse SendButtonEvent(UIInteractionStack.ButtonInputEvent buttonEvent)
	{
		// Other buttons pass to lower filters, but every confirm event is consumed, even one that
		// triggers nothing.
		if (buttonEvent.m_buttonPressed != UIInteractionStack.PressedButton.ConfirmButton)
		{
			return UIInteractionStack.EventResponse.PassEventThrough;
		}
		if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.PressDown)
		{
			// m_isDown ignores repeated press-downs, so PressDown and the first Drag fire once per
			// press, and the Drag acts at the press point without waiting for a Held event.
			if (!this.m_isDown)
			{
				this.m_isDown = true;
				UISelectable.InteractionData interactionData = new UISelectable.InteractionData(this.m_currentCursorPosition);
				interactionData.m_texCoord = this.GetTexCoord();
				this.m_canvas.PressDown(interactionData);
				this.m_canvas.Drag(interactionData);
			}
		}
		if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Held)
		{
			if (this.m_isDown)
			{
				UISelectable.InteractionData interactionData = new UISelectable.InteractionData(this.m_currentCursorPosition);
				interactionData.m_texCoord = this.GetTexCoord();
				this.m_canvas.Drag(interactionData);
			}
		}
		if (buttonEvent.m_actionType == UIInteractionStack.ButtonPressType.Release && this.m_isDown)
		{
			this.m_isDown = false;
			UISelectable.InteractionData interactionData = new UISelectable.InteractionData(this.m_currentCursorPosition);
			// PressUp receives the position only, with no texture coordinate.
			this.m_canvas.PressUp(interactionData);
		}
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	// Token: 0x0600CEF3 RID: 52979 RVA: 0x003E1D50 File Offset: 0x003E0150
	public override UIInteractionStack.EventResponse SendAxisEvent(UIInteractionStack.AxisInputEvent axisInput)
	{
		if (axisInput.m_axis == UIInteractionStack.StandardAxis.LeftStickAnalogOnly)
		{
			// Analog movement scales by frame time and m_movementSpeed, so at full tilt the cursor
			// moves m_movementSpeed world units per second.
			float deltaX = axisInput.m_axisValue.x * Time.deltaTime * this.m_movementSpeed;
			float deltaY = axisInput.m_axisValue.y * Time.deltaTime * this.m_movementSpeed;
			this.m_currentCursorPosition += new Vector3(deltaX, deltaY, 0f);
		}
		else if (axisInput.m_axis == UIInteractionStack.StandardAxis.LeftStickDigitalOnly)
		{
			Vector3 worldSpan = this.m_worldMax.position - this.m_worldMin.position;
			// Digital input moves only on repeat ticks, one canvas pixel per step; with a span of
			// 6.4 units over 64 pixels, each x step is 0.1.
			if (axisInput.m_axisValueRepeat)
			{
				float stepX = axisInput.m_axisValue.x * (worldSpan.x / this.m_pixelSize.x);
				float stepY = axisInput.m_axisValue.y * (worldSpan.y / this.m_pixelSize.y);
				this.m_currentCursorPosition += new Vector3(stepX, stepY);
			}
		}
		// Clamping after every axis event keeps the cursor within the corner transforms, however
		// far a step would take it.
		this.m_currentCursorPosition.x = Mathf.Clamp(this.m_currentCursorPosition.x, this.m_worldMin.position.x, this.m_worldMax.position.x);
		this.m_currentCursorPosition.y = Mathf.Clamp(this.m_currentCursorPosition.y, this.m_worldMin.position.y, this.m_worldMax.position.y);
		return UIInteractionStack.EventResponse.BlockEventPass;
	}

	// Token: 0x0600CEF4 RID: 52980 RVA: 0x003E1E9A File Offset: 0x003E029A
	public override void OnLeaveInputStack()
	{
		// Losing focus in the middle of a press calls Release on the canvas rather than PressUp.
		if (this.m_isDown)
		{
			this.m_canvas.Release();
		}
		this.m_isActive = false;
	}

	// Token: 0x0600CEF5 RID: 52981 RVA: 0x003E1EB7 File Offset: 0x003E02B7
	public override void OnEnterInputStack()
	{
		this.m_isActive = true;
	}
}
