/*
 * Every frame, in edit mode too, sets the renderer's shared material texture tiling from the
 * object's local scale.
 */
using UnityEngine;

namespace GarvoFen
{
    [ExecuteInEditMode]
    public class ScaleRepeatSprite : MonoBehaviour
    {
        [SerializeField]
        private Vector2 m_repeatSize = Vector2.one;

        private Renderer m_myRenderer;

        private void Update()
        {
            if(m_myRenderer == null)
            {
                m_myRenderer = GetComponent<Renderer>();
            }

            // Repeat sizes under 1 count as 1, so a scale of 6 with a repeat size of 2 tiles 3
            // times.
            m_myRenderer.sharedMaterial.mainTextureScale = new Vector2(transform.localScale.x / Mathf.Max(m_repeatSize.x,1), transform.localScale.y / Mathf.Max(1, m_repeatSize.y));
        }
    }
}
