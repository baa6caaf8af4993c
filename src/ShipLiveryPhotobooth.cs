/*
 * Renders a ship's livery into a square pooled render texture from the choices stored in its
 * upgrade data. Each request adds a ship and its target texture to two parallel lists. A coroutine
 * handles one request per frame. It sets a base texture with three tint colours, text meshes and
 * art decals from the data, then renders the disabled camera once into the target.
 */
using JalreFen;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ShipLiveryPhotobooth : Singleton<ShipLiveryPhotobooth>
{
    [SerializeField]
    Renderer m_baseTextureRenderer;
    [SerializeField]
    string m_baseTextureSlotName;
    [SerializeField]
    tk2dTextMesh[] m_textMeshes;
    [SerializeField]
    string[] m_textMeshSlotNames;
    [SerializeField]
    Renderer[] m_artSlots;
    [SerializeField]
    string[] m_artSlotsSlotNames;
    
    [SerializeField]
    int m_targetSize;
    [SerializeField]
    Camera m_camera;
    
    List<ShipUpgradeData> m_shipQueue = new List<ShipUpgradeData>();
    
    /// <summary>
    /// Kept in step with m_shipQueue: both are appended together, and index 0 of each is removed
    /// together.
    /// </summary>
    List<TexturePool.ActiveTexture> m_renderTextureQueue = new List<TexturePool.ActiveTexture>();

    private bool m_isProcessing;

    private void Awake()
    {
        // Disabled so it draws only when SetFromLiverySettings calls Render; an aspect of 1
        // matches the square target.
        m_camera.enabled = false;
        m_camera.aspect = 1.0f;
        // Clones the shared materials so the textures and colours set here do not change the asset
        // that other renderers share.
        m_baseTextureRenderer.sharedMaterial = (Material)GameObject.Instantiate(m_baseTextureRenderer.sharedMaterial);
        
        foreach (Renderer artSlot in m_artSlots)
        {
            artSlot.sharedMaterial = (Material)GameObject.Instantiate(artSlot.sharedMaterial);
        }
    }

    public void UpdateTextureFor(ShipUpgradeData sud, float targetScale)
    {
        TexturePool.ActiveTexture target = TexturePool.Instance.GetAssociatedTexture(sud.GetLiveryWrapper());

        // A texture already pooled for this livery is reused at whatever size it was created with.
        // A new one is m_targetSize times targetScale, with point filtering; for example, 512 at
        // 0.5 gives 256.
        if (target == null)
        {
            RenderTexture newTarget = new RenderTexture(Mathf.RoundToInt(m_targetSize * targetScale), Mathf.RoundToInt(m_targetSize * targetScale), 16, RenderTextureFormat.ARGB32);
            newTarget.autoGenerateMips = false;
            newTarget.filterMode = FilterMode.Point;
            newTarget.Create();

            target = TexturePool.Instance.AssociateRenderTexture(sud.GetLiveryWrapper(), newTarget);
        }

        m_shipQueue.Add(sud);
        m_renderTextureQueue.Add(target);
        target.SetWaitingInQueue();

        StartCoroutine(ProcessQueue());
    }

    IEnumerator ProcessQueue()
    {
        if (!m_isProcessing)
        {
            m_isProcessing = true;

            // Rendering in SetFromLiverySettings is immediate, so each texture is marked finished
            // at once, and the loop yields once per item to spread the work across frames.
            while (m_renderTextureQueue.Count > 0)
            {
                TexturePool.ActiveTexture rtt = m_renderTextureQueue[0];
                ShipUpgradeData sud = m_shipQueue[0];

                SetFromLiverySettings(rtt.GetRenderTexture(), sud);
                rtt.SetQueueFinished();

                m_renderTextureQueue.RemoveAt(0);
                m_shipQueue.RemoveAt(0);

                yield return null;
            }

            m_isProcessing = false;
        }
    }

    void SetFromLiverySettings(RenderTexture rt, ShipUpgradeData sud)
    {
        // The base slot's item is cast directly to a livery item to get its texture.
        Texture2D tex = ((ShipUpgradeEquippableLiveryCatalogueItem)(sud.GetUpgrade(m_baseTextureSlotName))).GetTexture();
        m_baseTextureRenderer.sharedMaterial.mainTexture = tex;

        int colourScheme = 0;
        // A missing or non-numeric ColorSelection selects scheme 0.
        if (!int.TryParse(sud.GetExtraInfo(m_baseTextureSlotName, "ColorSelection"), out colourScheme))
        {
            colourScheme = 0;
        }
        // Only the exact string "true" counts as custom.
        bool colourIsCustom = sud.GetExtraInfo(m_baseTextureSlotName, "ColorCustom") == "true";
        Color col1 = Color.white;
        Color col2 = Color.white;
        Color col3 = Color.white;
        if (colourIsCustom)
        {
            string col1s = sud.GetExtraInfo(m_baseTextureSlotName, "Color1");
            string col2s = sud.GetExtraInfo(m_baseTextureSlotName, "Color2");
            string col3s = sud.GetExtraInfo(m_baseTextureSlotName, "Color3");
            // Each custom colour is an HTML colour string; an empty or unparsable value stays
            // white.
            if(!string.IsNullOrEmpty(col1s))
            {
                if(!ColorUtility.TryParseHtmlString(col1s, out col1))
                {
                    col1 = Color.white;
                }
            }
            if (!string.IsNullOrEmpty(col2s))
            {
                if (!ColorUtility.TryParseHtmlString(col2s, out col2))
                {
                    col2 = Color.white;
                }
            }
            if (!string.IsNullOrEmpty(col3s))
            {
                if (!ColorUtility.TryParseHtmlString(col3s, out col3))
                {
                    col3 = Color.white;
                }
            }
        }
        else
        {
            List<ShipUpgradeLiveryBaseTextureColourGroup> colours = ShipUpgradeEquippableCatalogue.Instance.GetAllColours();
            // Wraps the scheme index into the catalogue list; for example, scheme 7 with 5 colour
            // groups picks group 2.
            ShipUpgradeLiveryBaseTextureColourGroup coloset = colours[colourScheme % colours.Count];
            col1 = coloset.GetColor1();
            col2 = coloset.GetColor2();
            col3 = coloset.GetColor3();
        }

        // Passes the chosen colours to the material's _Color1 to _Color3 properties.
        m_baseTextureRenderer.sharedMaterial.SetColor("_Color1", col1);
        m_baseTextureRenderer.sharedMaterial.SetColor("_Color2", col2);
        m_baseTextureRenderer.sharedMaterial.SetColor("_Color3", col3);

        // t walks m_textMeshes in step with m_textMeshSlotNames, so the two arrays must match in
        // length and order.
        int t = 0;
        foreach (string slotName in m_textMeshSlotNames)
        {
            ShipUpgradeEquippableLiveryCatalogueItem suel = (ShipUpgradeEquippableLiveryCatalogueItem)sud.GetUpgrade(slotName);
            string text = sud.GetExtraInfo(slotName, "Text");
            string customText = sud.GetExtraInfo(slotName, "CustomText");

            // An absent or empty item blanks the text and leaves its colour unchanged.
            if (suel == null || suel.IsEmptyItem())
            {
                m_textMeshes[t].SetText(ProcessedLanguageData.ProcessedString.Empty);
            }
            else
            {
                Color textColour = Color.white;
                string col1s = sud.GetExtraInfo(slotName, "Color1");
                if (!string.IsNullOrEmpty(col1s))
                {
                    if (!ColorUtility.TryParseHtmlString(col1s, out textColour))
                    {
                        textColour = Color.white;
                    }
                }

                // "false" in CustomText shows the ship's name; otherwise the stored Text is shown,
                // or nothing if it is empty.
                if (customText == "false")
                {
                    m_textMeshes[t].SetText(sud.GetShipName());
                }
                else if (!string.IsNullOrEmpty(text))
                {
                    m_textMeshes[t].SetText(new ProcessedLanguageData.ProcessedString(text));
                }
                else
                {
                    m_textMeshes[t].SetText(ProcessedLanguageData.ProcessedString.Empty);
                }
                m_textMeshes[t].SetColor(textColour);
            }
            // Rebuilds the mesh now so the render at the end of this method uses the new text.
            m_textMeshes[t].ForceBuild();
            ++t;
        }

        t = 0;
        foreach (string slotName in m_artSlotsSlotNames)
        {
            ShipUpgradeEquippableLiveryCatalogueItem suel = (ShipUpgradeEquippableLiveryCatalogueItem)sud.GetUpgrade(slotName);
            string fliptext = sud.GetExtraInfo(slotName, "Flip");
            bool flipx = false;
            bool flipy = false;
            if (!string.IsNullOrEmpty(fliptext))
            {
                // Flip codes: 1 mirrors horizontally, 2 mirrors both ways and 3 mirrors
                // vertically; 0 or any other value leaves the art unflipped.
                switch(fliptext)
                {
                    case "0":
                        break;
                    case "1":
                        flipx = true;
                        break;
                    case "2":
                        flipx = true;
                        flipy = true;
                        break;
                    case "3":
                        flipy = true;
                        break;
                }
            }

            if (suel == null || suel.IsEmptyItem())
            {
                m_artSlots[t].enabled = false;
            }
            else
            {
                m_artSlots[t].enabled = true;
                m_artSlots[t].sharedMaterial.mainTexture = suel.GetTexture();
                // A scale of -1 with an offset of 1 maps a coordinate u to 1 - u, mirroring the
                // art within the same 0 to 1 range.
                m_artSlots[t].sharedMaterial.SetTextureScale("_MainTex", new Vector2(flipx ? -1 : 1, flipy ? -1 : 1));
                m_artSlots[t].sharedMaterial.SetTextureOffset("_MainTex", new Vector2(flipx ? 1 : 0, flipy ? 1 : 0));
            }
            ++t;
        }

        // Renders synchronously into the requested texture.
        m_camera.targetTexture = rt;
        m_camera.Render();
    }
}
