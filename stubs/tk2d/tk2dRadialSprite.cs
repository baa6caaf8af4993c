// Stand-in for the radial-fill tk2d sprite the game uses (tk2dRadialSprite): keeps the fill value
// (0 to 1) set on it.
using UnityEngine;

public class tk2dRadialSprite : tk2dBaseSprite
{
    [SerializeField]
    private float m_value = 1f;

    public void SetValue(float value)
    {
        m_value = value;
    }

    public float GetValue()
    {
        return m_value;
    }
}
