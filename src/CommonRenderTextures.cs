/*
 * Creates a fixed set of render textures during system loading and hands them out by string id.
 * Awake registers the singleton with SystemLoader. StartLoad builds one RenderTexture per
 * configured entry and associates it with that entry in the TexturePool. GetRenderTexture maps the
 * id back to the entry and asks the pool for its texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommonRenderTextures : JalreFen.Singleton<CommonRenderTextures>, LoadableSystem
{
    [Serializable]
    public class CachedTexture
    {
        [SerializeField]
        public string m_id;

        [SerializeField]
        public int m_width;

        [SerializeField]
        public int m_height;
    }

    [SerializeField]
    private CachedTexture[] m_renderTextures;

    /// <summary>
    /// Guards StartLoad so a second call creates no further textures.
    /// </summary>
    private bool m_complete;

    private Dictionary<string, CachedTexture> m_lookupTable = new Dictionary<string, CachedTexture>();
    
    void Awake()
    {
        JalreFen.Singleton<SystemLoader>.Instance.RegisterLoadableSystem(this);
    }

    public bool IsLoadComplete()
    {
        return m_complete;
    }

    public void StartLoad()
    {
        if (!m_complete)
        {
            foreach (var texture in m_renderTextures)
            {
                // 24-bit depth buffer, 32-bit ARGB colour, no mipmaps, bilinear filtering and
                // clamped edges.
                RenderTexture newRenderTexture = new RenderTexture(texture.m_width, texture.m_height,
                    24, RenderTextureFormat.ARGB32);

                newRenderTexture.autoGenerateMips = false;
                newRenderTexture.useMipMap = false;
                newRenderTexture.filterMode = FilterMode.Bilinear;
                newRenderTexture.wrapMode = TextureWrapMode.Clamp;
                newRenderTexture.Create();

                JalreFen.Singleton<JalreFen.TexturePool>.Instance.AssociateRenderTexture(
                    texture, newRenderTexture).Use();

                // With duplicate ids, both textures are created, but only the last entry stays
                // reachable by id.
                m_lookupTable[texture.m_id] = texture;
            }
            m_complete = true;
        }
    }

    public RenderTexture GetRenderTexture(string id)
    {
        // For an unknown id, or a call before StartLoad, TryGetValue leaves this null, and null is
        // what reaches GetAssociatedTexture.
        CachedTexture foundText = null;
        m_lookupTable.TryGetValue(id, out foundText);
        return JalreFen.Singleton<JalreFen.TexturePool>.Instance.GetAssociatedTexture(foundText).GetRenderTexture();
    }

    public void ContinueLoad()
    {
    }

    public string GetName()
    {
        return "Constant Render Textures";
    }

    public LoadableSystem[] GetDependencies()
    {
        return null;
    }
}
