/*
 * Drives the alpha of a color property from the public m_alphaMultiplier field, on one material
 * copy shared by several renderers. On first enable it clones the main renderer's material and
 * gives that copy to every listed renderer, then registers with UpdateList. Tick writes the alpha
 * only when the field has changed.
 */
using UnityEngine;

public class AnimateMaterialColorAlpha : MonoBehaviour, UpdateList.ManualUpdateable {

	//=====================================================================================
	[SerializeField]
	private string m_propertyName = "_Color";

	[SerializeField]
	private Renderer m_renderer;

    [SerializeField]
    private Renderer[] m_additionalRenderers;

	public float m_alphaMultiplier = 1f; 

	Color m_colorValue = Color.white;

    float m_alphaValue;

	float m_alphaMultiplierLastFrame = 1f;

    bool m_materialInstantiated = false;

    [SerializeField]
    private float m_alphaStartValue = 1f;

	void OnEnable()
	{
        // The flag keeps later enables from cloning again, so all renderers keep sharing the first
        // copy.
        if (m_materialInstantiated == false)
        {
            Material instanceMat = GameObject.Instantiate(m_renderer.sharedMaterial);
            m_renderer.sharedMaterial = instanceMat;

            for (int i = 0; i < m_additionalRenderers.Length; i++)
            {
                m_additionalRenderers[i].sharedMaterial = instanceMat;
            }

            m_materialInstantiated = true;
        }

		m_colorValue = m_renderer.sharedMaterial.GetColor( m_propertyName );

        // A start value of exactly 1 leaves the material's own alpha as it is.
        if (m_alphaStartValue != 1f)
        { 
            m_colorValue.a = m_alphaStartValue;
            m_renderer.sharedMaterial.SetColor(m_propertyName, m_colorValue);
        }

		UpdateList.RegisterUpdate( this );
	}

	//================================================================================
	void OnDisable()
	{
		UpdateList.DeregisterUpdate( this );
	}

	//================================================================================
	public void Tick()
	{
		// Alpha is set to the field's value as is. The last-seen value starts at 1, so a field
		// left at 1 never causes a write.
		if(  m_alphaMultiplier != m_alphaMultiplierLastFrame )
		{
			m_colorValue.a = m_alphaMultiplier;

			m_renderer.sharedMaterial.SetColor( m_propertyName, m_colorValue ); 

			m_alphaMultiplierLastFrame = m_alphaMultiplier;
		}
	}

}
