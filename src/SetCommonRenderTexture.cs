/*
 * On Start, fetches a shared RenderTexture by m_reference from the CommonRenderTextures singleton.
 * It binds that texture to the named property of one material slot on each listed renderer, and
 * makes each listed camera render into it.
 */
using UnityEngine;

public class SetCommonRenderTexture : MonoBehaviour
{
    [SerializeField]
    private Renderer[] m_renderer; //multple renderers can share target texture!

    [SerializeField]
    private int m_materialIndex;
    
    [SerializeField]
    private Camera[] m_camera;

    [SerializeField]
    private string m_reference;

    [SerializeField]
    private string m_textureName;

	void Start () 
	{
        RenderTexture rt = JalreFen.Singleton<CommonRenderTextures>.Instance.GetRenderTexture(m_reference);
		foreach(Renderer r in m_renderer)
        {
            Material[] materials = r.sharedMaterials;
            // The slot's material is cloned first, so SetTexture changes a copy rather than the
            // material the renderer shared.
            materials[m_materialIndex] = (Material)Instantiate(materials[m_materialIndex]);
            materials[m_materialIndex].SetTexture(m_textureName, rt);

            r.sharedMaterials = materials;
        }

        foreach(Camera cam in m_camera)
        {
            cam.targetTexture = rt;
            cam.enabled = true;
        }
	}
}
