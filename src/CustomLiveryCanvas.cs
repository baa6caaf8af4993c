/*
 * Turns pointer interactions on a canvas surface into paint strokes and drives an on-canvas
 * cursor. PressDown saves the current colour and starts a stroke at the hit UV, then each Drag or
 * OffDrag paints a segment from the previous UV to the new one. PressUp or Release hides the
 * cursor and ends the stroke.
 */
using UnityEngine;

public class CustomLiveryCanvas : UISelectable
{
    [SerializeField] CustomLiveryCanvasState m_canvasState;
    [SerializeField] CustomLiveryColorSelect m_colorSelect;
    [SerializeField] CustomLiveryCursor m_cursor;

	/// <summary>
	/// UV of the previous stroke sample, so each Paint call joins it to the new point and a fast
	/// drag still draws a connected line.
	/// </summary>
	Vector2 m_lastUv;

	public override void Hovering(InteractionData id)
    {
        m_cursor.SetPosition(id.m_worldRaycastHitPosition);
        m_cursor.SetVisible(true);
	}

	public override void HoverOver(InteractionData id)
	{
	}

	public override void HoverOff()
    {
        m_cursor.SetVisible(false);
	}

	public override void PressDown(InteractionData id)
	{
        m_colorSelect.SaveCurrentColour();
        m_canvasState.StartPaint(id.m_texCoord);
        m_lastUv = id.m_texCoord;
	}

	public override void Drag(InteractionData id)
	{
		m_canvasState.Paint(m_lastUv, id.m_texCoord);
        m_lastUv = id.m_texCoord;
        m_cursor.SetVisible(true);
        m_cursor.SetPosition(id.m_worldRaycastHitPosition);
	}

	public override void OffDrag(InteractionData id)
	{
        // Builds the canvas rectangle from its centre and lossyScale, ignoring rotation, then
        // clamps the hit to it and turns it into UV. With centre (0,0), scale (2,1) and a hit at
        // (3,0.2): min is (-1,-0.5), the clamped point is (1,0.2) and the UV is (1,0.7).
        float xscale = transform.lossyScale.x;
        float yscale = transform.lossyScale.y;
        Vector3 min = transform.position - new Vector3(0.5f * xscale, 0.5f * yscale, 0);
        Vector3 max = transform.position + new Vector3(0.5f * xscale, 0.5f * yscale, 0);
        float clampedWorldx = Mathf.Clamp(id.m_worldRaycastHitPosition.x, min.x, max.x);
        float clampedWorldy = Mathf.Clamp(id.m_worldRaycastHitPosition.y, min.y, max.y);

        Vector2 clampedUv = new Vector2(
            ((clampedWorldx - min.x) / xscale),
            ((clampedWorldy - min.y) / yscale));

        m_canvasState.Paint(m_lastUv, clampedUv);
        m_lastUv = clampedUv;
        m_cursor.SetVisible(true);
        m_cursor.SetPosition(new Vector3(clampedWorldx, clampedWorldy, 0));

    }

	public override void PressUp(InteractionData id)
	{
        m_cursor.SetVisible(false);
        m_canvasState.EndPaint();
    }

	public override void Release()
	{
		base.Release();
		m_cursor.SetVisible(false);
		m_canvasState.EndPaint();
	}

	void Awake()
    {
        m_cursor.SetCanvasSize(transform.localScale.x, transform.localScale.y);
    }
}
