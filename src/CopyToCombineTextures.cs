/*
 * Passes each rendered frame of this camera to a CombineTextures compositor as texture A or B,
 * then blits the image through unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CopyToCombineTextures : MonoBehaviour
{
    [SerializeField]
    private CombineTextures m_compositor;
    [SerializeField]
    private bool m_isTextureA;
    public void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        m_compositor.SetRenderTexture(source, m_isTextureA);
        Graphics.Blit(source, destination);
    }
}
