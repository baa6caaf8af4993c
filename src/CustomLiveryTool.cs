/*
 * Brush button and stamping logic. Setup takes a stamp texture and size from a ToolInfo. Pressing
 * the button makes it the canvas's current tool. DoPaint draws a segment by repeating the stamp
 * along it, writing a flat colour wherever the stamp's alpha is above one half. Hover and press
 * only toggle highlight objects.
 */
using UnityEngine;

public class CustomLiveryTool : UISelectable
{
	[SerializeField]
	private GameObject m_activeHierarchy;

	[SerializeField]
	private tk2dSprite m_sprite;

	[SerializeField]
	private GameObject m_hoverHierarchy;

	private CustomLiveryCanvasState m_canvasState;

	private Texture2D m_texture;

	private Vector2 m_textureSize;

	private int m_toolSize;

	private float m_toolOffset;

	private bool m_isHovered;

	public Texture2D GetTexture()
	{
		return m_texture;
	}

	public int GetToolSize()
	{
		return m_toolSize;
	}

	public void SetActiveTool(bool isActive)
	{
		m_activeHierarchy.SetActive(isActive);
	}

	private void Awake()
	{
		SetActiveTool(isActive: false);
	}

	public override void PressUp()
	{
		m_canvasState.SelectTool(this);
		if (m_isHovered)
		{
			m_hoverHierarchy.SetActive(value: true);
		}
	}

	/// <summary>
	/// Stores the stamp; an odd m_toolSize gives an offset of 1 that shifts stamps half a texel,
	/// matching the cursor.
	/// </summary>
	public void Setup(CustomLiveryCanvasState state, CustomLiveryCanvasState.ToolInfo toolInfo)
	{
		m_canvasState = state;
		m_texture = toolInfo.m_stamp;
		m_sprite.SetSprite(toolInfo.m_spriteName);
		m_textureSize = new Vector2(m_texture.width, m_texture.height);
		m_toolSize = toolInfo.m_toolSize;
		m_toolOffset = (float)toolInfo.m_toolSize % 2f;
	}

	/// <summary>
	/// Stamp count is floor(distance / max(1, size/2)) + 2, so both ends are always stamped. For
	/// example, size 4 over 10 pixels gives floor(10/2) + 2 = 7 stamps at t = 0, 1/6 ... 1. Each
	/// stamp is centred by subtracting half the stamp's size. Painted pixels are overwritten
	/// without blending. Texels outside the texture are skipped. The whole texture is read, written
	/// and uploaded on every call.
	/// </summary>
	public void DoPaint(Texture2D tex, Vector2 fromUv, Vector2 toUv, Color c)
	{
		Vector2 fromPixel = new Vector2(tex.width, tex.height) * fromUv;
		Vector2 toPixel = new Vector2(tex.width, tex.height) * toUv;
		Color[] pixels = tex.GetPixels();
		Color[] stampPixels = m_texture.GetPixels();
		int stampCount = Mathf.FloorToInt(Vector3.Distance(fromPixel, toPixel) / Mathf.Max(1f, 0.5f * (float)m_toolSize)) + 2;
		for (int i = 0; i < stampCount; i++)
		{
			Vector3 stampCentre = Vector3.Lerp(fromPixel, toPixel, (float)i / (float)(stampCount - 1));
			// The clamp ranges [offset, width] and [0, height - offset] match
			// CustomLiveryCursor.SetPosition, so the stamp lands where the preview shows.
			int stampX = Mathf.RoundToInt(Mathf.Clamp(stampCentre.x, m_toolOffset, tex.width) - 0.5f * m_textureSize.x);
			int stampY = Mathf.RoundToInt(Mathf.Clamp(stampCentre.y, 0f, (float)tex.height - m_toolOffset) - 0.5f * m_textureSize.y);
			for (int j = 0; j < m_texture.height; j++)
			{
				for (int k = 0; k < m_texture.width; k++)
				{
					int pixelX = stampX + k;
					int pixelY = stampY + j;
					if (pixelX >= 0 && pixelX < tex.width && pixelY >= 0 && pixelY < tex.height && Mathf.Round(stampPixels[j * m_texture.width + k].a) > 0f)
					{
						pixels[pixelY * tex.width + pixelX] = c;
					}
				}
			}
		}
		tex.SetPixels(pixels);
		tex.Apply();
	}

	public override void PressDown()
	{
		m_hoverHierarchy.SetActive(value: false);
	}

	public override void HoverOver()
	{
		m_hoverHierarchy.SetActive(value: true);
		m_isHovered = true;
	}

	public override void HoverOff()
	{
		m_hoverHierarchy.SetActive(value: false);
		m_isHovered = false;
	}
}
