/*
 * Fills one champion entry on the briefing screen with its localized name, a defeated overlay and
 * a portrait texture.
 */
using Common;
using UnityEngine;

public class BriefingChampionInfo : MonoBehaviour
{
    [SerializeField]
    private TextSetter m_championName;

    [SerializeField]
    private GameObject m_defeatedHierarchy;

    [SerializeField]
    private Renderer m_portraitRenderer;

    public void SetUp(PhasmidChampionData pcd, bool isDefeated)
    {
        m_championName.SetTextFromLanguageString(pcd.GetName());
        m_defeatedHierarchy.SetActive(isDefeated);
        // The shared material is replaced with a copy first, so that setting this portrait does
        // not change other renderers that use the same material.
        m_portraitRenderer.sharedMaterial = Instantiate(m_portraitRenderer.sharedMaterial);
        m_portraitRenderer.sharedMaterial.mainTexture = pcd.GetCharacterIcon();
    }
}
