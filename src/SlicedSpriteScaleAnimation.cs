/*
 * Makes a sliced sprite's transform scale pulse along a sine wave in real time. The pulse
 * amplitude is given in sprite units and converted to scale units using the sprite's dimensions.
 */
using UnityEngine;

public class SlicedSpriteScaleAnimation : MonoBehaviour
{
    [SerializeField]
    private tk2dSlicedSprite m_sprite = null;
    [SerializeField]
    private Vector2 m_scaleAmount = new Vector2(10.0f, 0.0f);
    [SerializeField]
    private Vector2 m_scaleSpeed = new Vector2(8.0f, 0.0f);

    private Vector3 m_startScale = Vector3.one;
    private Vector3 m_newScale = Vector3.one;
    private Vector2 m_transformScaleAmount = new Vector2(0.0f, 0.0f);

    void Start()
    {
        m_startScale = m_sprite.transform.localScale;
        
        // With m_scaleAmount.x 10 and a width of 100, the amplitude is 0.1 in scale units.
        m_transformScaleAmount = m_scaleAmount / m_sprite.dimensions;
        // Lowers the base by a quarter of the amplitude, so x swings between start - 1.25a and
        // start + 0.75a.
        m_startScale.x -= m_transformScaleAmount.x * 0.25f;
        m_startScale.y -= m_transformScaleAmount.y * 0.25f;
        m_newScale = m_startScale;
    }

    void Update()
    {
        // Uses unscaled time, so the pulse keeps running while Time.timeScale is 0.
        float xScaleInc = m_transformScaleAmount.x * Mathf.Sin(Time.unscaledTime * m_scaleSpeed.x);
        float yScaleInc = m_transformScaleAmount.y * Mathf.Sin(Time.unscaledTime * m_scaleSpeed.y);

        m_newScale.x = m_startScale.x + xScaleInc;
        m_newScale.y = m_startScale.y + yScaleInc;

        m_sprite.transform.localScale = m_newScale;
    }
}
