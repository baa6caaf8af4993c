/*
 * Colours a text by value. The first setting whose threshold is above the value supplies the
 * colour. If none is, m_aboveLastColor is used. A call with the same value as the last one does
 * nothing.
 */
using UnityEngine;

public class ValueToTextColour : MonoBehaviour
{
    [SerializeField] private TextSetter m_textSetter;

    [System.Serializable]
    public class TextColorSetting
    {
        [SerializeField] public float m_threshold;
        [SerializeField] public Color m_color;
    }

    /// <summary>
    /// Order decides the result, because the loop takes the first threshold above the value. With
    /// thresholds 10 then 50, a value of 30 gets the second colour and 60 gets m_aboveLastColor.
    /// </summary>
    [SerializeField] private TextColorSetting[] m_orderedSettings;

    private float m_lastValue;
    /// <summary>
    /// Makes the first call apply even when its value equals the default last value of 0.
    /// </summary>
    private bool m_isSet;

    public void SetColor(float valueIn)
    {
        if(!m_isSet || valueIn != m_lastValue)
        {
            m_lastValue = valueIn;
            m_isSet = true;

            TextColorSetting chosen = null; ;
            foreach (TextColorSetting item in m_orderedSettings)
            {
                if (valueIn < item.m_threshold)
                {
                    chosen = item;
                    break;
                }
            }

            if(chosen == null)
            {
                m_textSetter.SetColor(m_aboveLastColor);
            }
            else
            {
                m_textSetter.SetColor(chosen.m_color);
            }
        }

    }

    [SerializeField] private Color m_aboveLastColor;
}
