/*
 * Holds Inspector-set ranges for jabber speech and draws a pacing value and a syllable count from
 * them on each call, with a fixed pacing for the first call.
 */
using UnityEngine;

[System.Serializable]
public class JabberSpeechSetting
{
    [SerializeField]
    private float m_pacingMin;
    [SerializeField]
    private float m_pacingMax;
    [SerializeField]
    private int m_syllablesMin;
    [SerializeField]
    private int m_syllablesMax;
    [SerializeField]
    private float m_initialPacingIfDifferent;

    public float GetPacing(bool isFirst)
    {
        if (isFirst)
        {
            return m_initialPacingIfDifferent;
        }
        // The float overload of Random.Range can return either bound.
        return Random.Range(m_pacingMin, m_pacingMax);
    }

    public int GetSyllables()
    { 
        // The int overload excludes the max, so min 2 and max 5 yield 2, 3 or 4; equal bounds
        // return min.
        return Random.Range(m_syllablesMin, m_syllablesMax);
    }
}
