/*
 * Shared hyperspace overlay. It is hidden at start and shown for any alpha other than exactly
 * zero; the renderer material's _Tint is set to white at the alpha clamped to 0–1.
 */
using UnityEngine;


public class TMPHyperSpaceFX : JalreFen.Singleton<TMPHyperSpaceFX>
{
    [SerializeField]
    private GameObject m_gameObject;
    [SerializeField]
    private Renderer m_renderer;

	private void Start()
	{
        m_gameObject.SetActive(false);
	}

	public void SetAlpha(float alpha)
    {
        if(alpha == 0.0f)
        {
            m_gameObject.SetActive(false);
        }
        else
        {
            m_gameObject.SetActive(true);
		}
		m_renderer.material.SetColor("_Tint", new Color(1.0f, 1.0f, 1.0f, Mathf.Clamp01(alpha)));

	}
}
