/*
 * Holds two render textures handed in from outside and, whenever Unity renders this camera's
 * image, binds them to the combine material and draws the camera output through it.
 */
using UnityEngine;

public class CombineTextures : MonoBehaviour
{
    [SerializeField]
    private Material m_combineMaterial;

    private RenderTexture m_textureA;

    private RenderTexture m_textureB;

    public void SetRenderTexture(RenderTexture texture, bool isTextureA)
    {
        if (isTextureA)
        {
            m_textureA = texture;
        }
        else
        {
            m_textureB = texture;
        }
    }

    public void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Both slots are rebound every frame, so a texture swapped in through SetRenderTexture
        // shows on the next rendered image.
        m_combineMaterial.SetTexture("_TextureA", m_textureA);
        m_combineMaterial.SetTexture("_TextureB", m_textureB);

        Graphics.Blit(source, destination, m_combineMaterial);
    }
}
