/*
 * Maps a normalised power value to a scale on one transform and to one of several shared
 * brightness materials, which it assigns to a set of renderers.
 */
using UnityEngine;

public class ProjectileEffectScaler : MonoBehaviour
{
    [SerializeField]
    private Transform m_scaleNode;

    [SerializeField]
    private bool m_doScale;

    [SerializeField]
    private float m_minScale = 0.75f;

    [SerializeField]
    private float m_maxScale = 1.25f;

    [SerializeField]
    private Vector3 m_scaleOnAxes = Vector3.one;

    [SerializeField]
    private Material[] m_brightnessMaterials;

    [SerializeField]
    private Renderer[] m_materialsToUpdate;

    private float m_lastScale;

    public void SetEffectScale(float inScale)
    {
        if (m_doScale)
        {
            float scale = Mathf.Lerp(m_minScale, m_maxScale, inScale);
            // With min 0.75 and max 1.25, an input of 0.5 gives scale 1.0. Each axis weight then
            // blends from 1 toward that scale, so a weight of 0 leaves that axis at 1.
            Vector3 localScale = new Vector3(Mathf.Lerp(1f, scale, m_scaleOnAxes.x), Mathf.Lerp(1f, scale, m_scaleOnAxes.y), Mathf.Lerp(1f, scale, m_scaleOnAxes.z));
            // Writes the scale only when it changes. m_lastScale starts at 0, so the first call
            // writes unless the computed scale is 0.
            if (scale != m_lastScale)
            {
                m_scaleNode.transform.localScale = localScale;
                m_lastScale = scale;
            }
        }
        // With four materials, an input of 0.6 gives floor(2.4) = 2. An input of 1 would give
        // index 4, so the clamp holds it at 3.
        int materialIndex = Mathf.Clamp(Mathf.FloorToInt(Mathf.Clamp01(inScale) * (float)m_brightnessMaterials.Length), 0, m_brightnessMaterials.Length - 1);
        Renderer[] materialsToUpdate = m_materialsToUpdate;
        for (int i = 0; i < materialsToUpdate.Length; i++)
        {
            materialsToUpdate[i].sharedMaterial = m_brightnessMaterials[materialIndex];
        }
    }
}
