/*
 * One selectable entry in the crew list, showing a member's one-based index, second name, role and
 * portrait, and raising OnCrewSelect with that member when its button is clicked. The portrait
 * comes from a pooled texture whose Use and StopUse calls are paired. Each panel holds one such
 * texture at a time and releases it when the texture is replaced or the panel is destroyed.
 */
using System;
using UnityEngine;
using JalreFen;

public class BattleStationCrewPanel : MonoBehaviour
{
    [SerializeField] GameObject m_selectedHighlight = null;
    [SerializeField] UISelectable m_selectButton = null;
    [SerializeField] TextSetter m_nameTextMesh = null;
    [SerializeField] Renderer m_portraitRenderer = null;
    [SerializeField] CrewMemberRoleDisplay m_roleDisplay = null;

    [SerializeField] TextSetter m_indexText = null;

    /// <summary>
    /// Holds the one-based index shown in m_indexText.
    /// </summary>
    ProcessedLanguageDataHelpers.ProcessedLanguageInt m_index = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();

    public event Action<CrewMemberData> OnCrewSelect;

    Material m_portraitMaterial = null;

    CrewMemberData m_crewMember = null;

    /// <summary>
    /// Texture currently in use. StopUse is called on it before it is swapped or the panel is
    /// destroyed.
    /// </summary>
    TexturePool.ActiveTexture m_currentPanelTexture;

    /// <summary>
    /// Re-reads the portrait and name from the stored member. The portrait part only runs once
    /// SetUp has created the material, which needs a portrait renderer.
    /// </summary>
    public void RefreshPanel()
    {
        if(m_portraitMaterial != null)
        {
            if (m_currentPanelTexture != null)
            {
                m_currentPanelTexture.StopUse();
                m_currentPanelTexture = null;
            }

            m_currentPanelTexture = m_crewMember.GetPortraitPictureTexture();
            m_currentPanelTexture.Use();

            m_portraitMaterial.mainTexture = m_currentPanelTexture.GetTexture();
        }

        m_nameTextMesh.SetText(m_crewMember.GetSecondName());
        m_roleDisplay.Setup(m_crewMember);
    }

    private void Awake()
    {
        if (m_selectButton != null)
        {
            // The handler reads m_crewMember at click time, so it follows whichever member SetUp
            // last stored.
            m_selectButton.OnClick += () =>
            {
                if (OnCrewSelect != null)
                {
                    OnCrewSelect(m_crewMember);
                }
            };
        }
    }

    private void OnDestroy()
    {
        // Destroys this panel's own copy of the material.
        Destroy(m_portraitMaterial);

        if (m_currentPanelTexture != null)
        {
            m_currentPanelTexture.StopUse();
        }
    }

    public UISelectable GetSelectable()
    {
        return m_selectButton;
    }

    public void SetUp(int index, CrewMemberData cmd)
    {
        if (m_indexText != null)
        {
            m_index.SetValue(index+1);
            m_indexText.SetText(m_index.GetProcessed());
        }

        m_crewMember = cmd;
        m_nameTextMesh.SetText(cmd.GetSecondName());

        if(m_portraitRenderer != null)
        {
            // A per-panel copy of the shared material, so setting its mainTexture does not change
            // other panels that use the same shared material.
            m_portraitMaterial = Instantiate(m_portraitRenderer.sharedMaterial);

            if (m_currentPanelTexture != null)
            {
                m_currentPanelTexture.StopUse();
                m_currentPanelTexture = null;
            }

            m_currentPanelTexture = m_crewMember.GetPortraitPictureTexture();
            m_currentPanelTexture.Use();

            m_portraitMaterial.mainTexture = m_currentPanelTexture.GetTexture();

            m_portraitRenderer.material = m_portraitMaterial;
        }

        m_roleDisplay.Setup(cmd);

        if (m_selectedHighlight != null)
        {
            m_selectedHighlight.SetActive(false);
        }
    }

    public CrewMemberData GetCrewMember()
    {
        return m_crewMember;
    }

    /// <summary>
    /// Needs both m_selectedHighlight and m_selectButton assigned, whereas SetUp checks the
    /// highlight for null.
    /// </summary>
    public void SetHighlighted(bool highlighted)
    {
        m_selectedHighlight.SetActive(highlighted);

        m_selectButton.SetIsDefault(highlighted);
    }
}
