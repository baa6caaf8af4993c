/*
 * Scrolls a texture offset on a renderer's material over time. In speed-only mode it instead
 * writes m_offset once as a vector property and switches itself off. Start picks the material and
 * reads the starting offset from it. Tick adds m_offset times the frame time and writes the
 * wrapped result back.
 */
using UnityEngine;

public class AnimateMaterialTextureOffset : MonoBehaviour, UpdateList.ManualUpdateable {

	[SerializeField]
	private Vector2 m_offset;

	[SerializeField]
	private Renderer m_renderer;

	[SerializeField]
	private string m_shaderPropertyName;

    [SerializeField]
    private bool m_instantiateMaterial = true;

	Vector2 m_newOffset;

	[SerializeField]
	private bool m_setMaterialSpeedOnly = false;

    Material m_material;

	//================================================================================
	void Start()
	{
		if( m_setMaterialSpeedOnly == true )
		{
            m_renderer.material.SetVector(m_shaderPropertyName, m_offset);
			enabled = false;
		}
		else
		{
            // With instantiation on, a clone becomes the shared material and Tick writes to that
            // clone. Otherwise Tick goes through renderer.material on every call.
            if(m_instantiateMaterial == true)
            {
                m_material = (Material)Instantiate(m_renderer.material);
                m_renderer.sharedMaterial = m_material;
                m_newOffset = m_material.GetTextureOffset(m_shaderPropertyName);
            }
            else
            {
                m_newOffset = m_renderer.material.GetTextureOffset( m_shaderPropertyName );
            }

		}
	}

	//================================================================================
	void OnEnable()
	{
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
		if( m_setMaterialSpeedOnly == true )
		{
			enabled = false; 
			return;
		}

		m_newOffset += m_offset * Time.deltaTime;

		// Each axis wraps by a single step of 1, so it stays in 0..1 unless one call moves it by
		// more than 1. Example: x at 0.95, speed 0.2 and frame time 0.5 give 1.05, which wraps to
		// 0.05.
		if( m_newOffset.x > 1f )
		{
			m_newOffset.x -= 1f;
		}
		if( m_newOffset.x < 0f )
		{
			m_newOffset.x += 1f;
		}

		if( m_newOffset.y > 1f )
		{
			m_newOffset.y -= 1f;
		}
		if( m_newOffset.y < 0f )
		{
			m_newOffset.y += 1f;
		}

        if (m_instantiateMaterial == true)
        {
            m_material.SetTextureOffset(m_shaderPropertyName, m_newOffset);
        }
        else
        {
            m_renderer.material.SetTextureOffset(m_shaderPropertyName, m_newOffset);
        }
		
	}
}
