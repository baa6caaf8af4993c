using UnityEngine;

/// <summary>
/// Shows one item of a how-to-play page. UpdateSize fits the BoxCollider to what is shown, so the
/// page's layout grid and scroll area can measure it.
/// </summary>
public class HowToPlayItemDisplay : MonoBehaviour
{
    [SerializeField]
    private TextSetter m_text;
    [SerializeField]
    private tk2dBaseSprite m_iconSprite;
    [SerializeField]
    private Renderer m_imageRenderer;
    [SerializeField]
    private UISelectable m_linkButton;
    [SerializeField]
    private BoxCollider m_sizeCollider;
    [SerializeField]
    private Vector2 m_padding;
    [SerializeField]
    private float m_width = 800f;

    private HowToPlayInfoSection.InfoItem m_item;
    private HowToPlayPage m_page;

    public void SetUp(HowToPlayInfoSection.InfoItem item, HowToPlayPage page)
    {
        m_item = item;
        m_page = page;

        if (m_text != null && !string.IsNullOrEmpty(item.m_text))
        {
            m_text.SetTextFromLanguageString(item.m_text);
        }
        if (m_iconSprite != null && !string.IsNullOrEmpty(item.m_iconSpriteName))
        {
            m_iconSprite.SetSprite(item.m_iconSpriteName);
        }
        if (m_imageRenderer != null && item.m_image != null)
        {
            Texture2D tex = item.m_image.GetTexture();
            m_imageRenderer.material.mainTexture = tex;
            // Keeps the picture's aspect at the item width.
            if (tex != null && tex.width > 0)
            {
                m_imageRenderer.transform.localScale = new Vector3(m_width, m_width * tex.height / tex.width, 1f);
            }
        }
        if (m_linkButton != null)
        {
            m_linkButton.OnClick += () =>
            {
                m_page.GoToPage(m_item.m_linkReference);
            };
        }
    }

    /// <summary>
    /// The height is that of the rendered text or image plus padding; the collider hangs down from
    /// the item's origin.
    /// </summary>
    public void UpdateSize()
    {
        tk2dTextMesh textMesh = m_text as tk2dTextMesh;
        if (textMesh != null)
        {
            textMesh.ForceBuild();
        }

        float height = 0f;
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            height = Mathf.Max(height, transform.position.y - r.bounds.min.y);
        }
        height += m_padding.y;

        m_sizeCollider.size = new Vector3(m_width + m_padding.x, height, m_sizeCollider.size.z);
        m_sizeCollider.center = new Vector3(0.5f * m_width, -0.5f * height, 0f);
    }
}
