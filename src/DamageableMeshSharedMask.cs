using UnityEngine;

/// <summary>
/// A damage mask texture shared by the hull renderers: hits paint white circles into it at the
/// hit UV, and the renderers read it through their property block.
/// </summary>
public class DamageableMeshSharedMask : MonoBehaviour
{
	[SerializeField]
	private Renderer[] m_renderers;

	[SerializeField]
	private int m_textureSize = 256;

	[SerializeField]
	private string m_texturePropertyName = "_DamageMask";

	private Texture2D m_mask;

	private MaterialPropertyBlock m_propertyBlock;

	private void Awake()
	{
		m_mask = new Texture2D(m_textureSize, m_textureSize, TextureFormat.RGBA32, false);
		Color[] clear = new Color[m_textureSize * m_textureSize];
		for (int i = 0; i < clear.Length; i++)
		{
			clear[i] = Color.black;
		}
		m_mask.SetPixels(clear);
		m_mask.Apply();
		m_propertyBlock = new MaterialPropertyBlock();
		m_propertyBlock.SetTexture(m_texturePropertyName, m_mask);
		foreach (Renderer r in m_renderers)
		{
			r.SetPropertyBlock(m_propertyBlock);
		}
	}

	/// <summary>
	/// radius is in mask pixels; the circle's edge fades out, and overlapping hits only brighten.
	/// </summary>
	public void DamageFromRaycastHit(Vector2 uv, float radius)
	{
		int cx = Mathf.RoundToInt(uv.x * (m_textureSize - 1));
		int cy = Mathf.RoundToInt(uv.y * (m_textureSize - 1));
		int r = Mathf.CeilToInt(radius);
		for (int y = Mathf.Max(cy - r, 0); y <= Mathf.Min(cy + r, m_textureSize - 1); y++)
		{
			for (int x = Mathf.Max(cx - r, 0); x <= Mathf.Min(cx + r, m_textureSize - 1); x++)
			{
				float d = Mathf.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy));
				if (d <= radius)
				{
					float v = radius > 0f ? 1f - d / radius : 1f;
					Color current = m_mask.GetPixel(x, y);
					if (v > current.r)
					{
						m_mask.SetPixel(x, y, new Color(v, v, v, 1f));
					}
				}
			}
		}
		m_mask.Apply();
	}

	private void OnDestroy()
	{
		Destroy(m_mask);
	}
}
