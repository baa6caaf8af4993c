/*
 * Drives two colour slots and two intensity values on a material that is cloned once on enable and
 * then shared by the main renderer and every extra renderer. Each frame, Update compares each
 * public index or intensity with the value it last wrote, and calls SetColor or SetFloat only when
 * the value has changed. A change made to a public field therefore reaches the material on the
 * next frame. Because the writes go to the clone, the material asset the renderer started with is
 * left untouched.
 */
using UnityEngine;

public class AnimateMaterialColours : MonoBehaviour
{
    [SerializeField]
    private string m_colourPropertyName = "_EmissiveColor";
    [SerializeField]
    private string m_intensityPropertyName = "_EmissiveMultiplier1";

    [SerializeField]
    private string m_colourPropertyName2 = "_EmissiveColor2";
    [SerializeField]
    private string m_intensityPropertyName2 = "_EmissiveMultiplier2";

    /// <summary>
    /// HDR colour table read by both m_colourIndex and m_colourIndex2; an index outside its bounds
    /// throws in Update.
    /// </summary>
    [ColorUsage(true, true)]
    [SerializeField]
    private Color[] m_colours;
    [SerializeField]
    private Renderer m_renderer;
    [SerializeField]
    private Renderer[] m_additionalRenderers;
    public int m_colourIndex;

    public float m_colourIntensity = 1f;
    /// <summary>
    /// The last-written caches start equal to the field defaults (intensities 1, indices 0), so
    /// nothing is written until a field moves away from them; for example, index 0's colour is not
    /// applied until the index changes and comes back.
    /// </summary>
    private float m_colourIntensityLastFrame = 1f;


    public int m_colourIndex2;

    public float m_colourIntensity2 = 1f;
    private float m_colourIntensityLastFrame2 = 1f;

    private bool m_materialInstantiated;
    private int m_colourIndexLastFrame;
    private int m_colourIndexLastFrame2;

    private void OnEnable()
    {
        // The flag makes a disable and enable cycle keep the existing clone instead of cloning
        // again.
        if (!m_materialInstantiated)
        {
            Material newMat = Instantiate(m_renderer.sharedMaterial);
            // Assigning the copy back as sharedMaterial on every renderer gives them one common
            // instance, so a single SetColor on m_renderer updates all of them.
            m_renderer.sharedMaterial = newMat;

            for(int i = 0;  i < m_additionalRenderers.Length; i++)
            {
                m_additionalRenderers[i].sharedMaterial = newMat;
            }
            m_materialInstantiated = true;
        }
    }

    void Update()
    {
        if (m_colourIndex != m_colourIndexLastFrame)
        {
            // Writes go through m_renderer only; the additional renderers follow because they hold
            // the same material object.
            m_renderer.sharedMaterial.SetColor(m_colourPropertyName, m_colours[m_colourIndex]);
            m_colourIndexLastFrame = m_colourIndex;
        }

        if(m_colourIntensity != m_colourIntensityLastFrame)
        {
            m_renderer.sharedMaterial.SetFloat(m_intensityPropertyName, m_colourIntensity);
            m_colourIntensityLastFrame = m_colourIntensity;
        }

        if (m_colourIndex2 != m_colourIndexLastFrame2)
        {
            m_renderer.sharedMaterial.SetColor(m_colourPropertyName2, m_colours[m_colourIndex2]);
            m_colourIndexLastFrame2 = m_colourIndex2;
        }

        if (m_colourIntensity2 != m_colourIntensityLastFrame2)
        {
            m_renderer.sharedMaterial.SetFloat(m_intensityPropertyName2, m_colourIntensity2);
            m_colourIntensityLastFrame2 = m_colourIntensity2;
        }
    }
}
