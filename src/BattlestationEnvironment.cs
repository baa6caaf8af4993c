/*
 * Makes one sky environment visible and applies its skybox, rotation, ambient intensity and fog
 * color to the scene's render settings.
 */
using Common;
using UnityEngine;

public class BattlestationEnvironment : MonoBehaviour
{
    [SerializeField]
    private float m_skyboxIntensityMultiplier = 2.0f;

    [SerializeField]
    private Material m_skyboxMaterial;
    [SerializeField]
    private int m_skyBoxRotation;
    [SerializeField]
    private Color m_fogColor;

    public void SetAreaActive(bool active)
    {
        gameObject.SetActive(active);

        if (active)
        {
            // The material is copied so that setting the rotation does not change the shared
            // material asset. A new copy is made on every activation.
            Material newMat = Object.Instantiate(m_skyboxMaterial);
            newMat.SetFloat("_Rotation", m_skyBoxRotation);

            RenderSettings.skybox = newMat;
            RenderSettings.ambientIntensity = m_skyboxIntensityMultiplier;

            RenderSettings.fogColor = m_fogColor;
            // Recomputes ambient lighting from the new skybox. Deactivating does not undo the
            // render settings, so the last environment activated keeps them.
            DynamicGI.UpdateEnvironment();
        }
    }
}
