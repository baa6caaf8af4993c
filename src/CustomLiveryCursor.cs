/*
 * Canvas cursor that shows the brush stamp in the selected colour at half alpha, or a mode sprite
 * for fill and picker. SetPosition turns a world point into a fraction of the canvas, snaps it to
 * the texel grid and clamps it inside the canvas. For odd brush sizes it shifts half a texel, as
 * CustomLiveryTool.DoPaint does. SetTextureSize and SetCanvasSize must be called before
 * SetPosition, which divides by both.
 */
using UnityEngine;

public class CustomLiveryCursor : MonoBehaviour
{
	[SerializeField]
	private GameObject m_activeHierarchy;

	[SerializeField]
	private GameObject m_previewHierarchy;

	[SerializeField]
	private Transform m_moveTransform;

	[SerializeField]
	private MeshRenderer m_renderer;

	[SerializeField]
	private tk2dSprite m_toolSprite;

	private bool m_visible;

	private Material m_material;

	private float m_toolOffset;

	private float m_textureWidth;

	private float m_textureHeight;

	private float m_canvasWidth;

	private float m_canvasHeight;

	private void Awake()
	{
		m_material = m_renderer.material;
		m_renderer.material = m_material;
		// Hidden until SetVisible(true).
		m_activeHierarchy.SetActive(value: false);
	}

	private void OnDestroy()
	{
		Object.Destroy(m_material);
	}

	public void SetTool(CustomLiveryTool tool)
	{
		m_material.SetTexture("_MainTex", tool.GetTexture());
		// Equals 1 for odd sizes and 0 for even ones; the preview moves half a unit right and down
		// to centre on a texel.
		m_toolOffset = (float)tool.GetToolSize() % 2f;
		m_previewHierarchy.transform.localPosition = new Vector3(0.5f * m_toolOffset, -0.5f * m_toolOffset, 0f);
	}

	public void SetPreviewEnabled(bool previewEnabled)
	{
		m_previewHierarchy.SetActive(previewEnabled);
	}

	public void SetToolSpriteActive(bool active)
	{
		m_toolSprite.gameObject.SetActive(active);
	}

	public void SetToolSpriteName(string spriteName)
	{
		m_toolSprite.SetSprite(spriteName);
	}

	public void SetColour(Color c)
	{
		// Alpha is forced to 0.5 so the canvas shows through the preview.
		c.a = 0.5f;
		m_material.SetColor("_Tint", c);
	}

	public void SetTextureSize(int w, int h)
	{
		m_textureWidth = w;
		m_textureHeight = h;
	}

	public void SetCanvasSize(float w, float h)
	{
		m_canvasWidth = w;
		m_canvasHeight = h;
	}

	/// <summary>
	/// Example with canvas width 128 and texture width 64: local x 12.5 gives fraction 76.5/128 ≈
	/// 0.598. Times 64 is 38.25, which rounds to 38. That maps back to 76 on the canvas, so the
	/// final x is 76 - 64 = 12. The cursor therefore moves in steps of one texel.
	/// </summary>
	public void SetPosition(Vector3 position)
	{
		Vector3 localPosition = base.transform.worldToLocalMatrix.MultiplyPoint(position);
		float fractionX = (localPosition.x + 0.5f * m_canvasWidth) / m_canvasWidth;
		float fractionY = (localPosition.y + 0.5f * m_canvasHeight) / m_canvasHeight;
		float snappedFractionX = Mathf.Round(fractionX * m_textureWidth) / m_textureWidth;
		float snappedFractionY = Mathf.Round(fractionY * m_textureHeight) / m_textureHeight;
		float x = Mathf.Clamp(snappedFractionX * m_canvasWidth - 0.5f * m_toolOffset, 0.5f * m_toolOffset, m_canvasWidth) - 0.5f * m_canvasWidth;
		float y = Mathf.Clamp(snappedFractionY * m_canvasHeight + 0.5f * m_toolOffset, 0f, m_canvasHeight - 0.5f * m_toolOffset) - 0.5f * m_canvasHeight;
		m_moveTransform.localPosition = new Vector3(x, y, -10f);
	}

	public void SetVisible(bool visible)
	{
		if (m_visible != visible)
		{
			m_visible = visible;
			m_activeHierarchy.SetActive(m_visible);
		}
	}
}
