/*
 * Builds text from a format string plus argument strings, all looked up by key in the language
 * catalogue. Each key's processed text is passed in order into the format's GetProcessed. The text
 * is set in Awake and on each language change, with the handler removed in OnDestroy.
 */
using UnityEngine;

public class TextSetterLanguageTextFormat : MonoBehaviour
{
    [SerializeField]
    [NamedText]
    private string m_keyFormat;

    [SerializeField]
    [NamedText]
    private string[] m_keys;

    [SerializeField]
    private TextSetter m_textMesh;

    void Awake()
    {
        if (m_textMesh == null)
        {
            m_textMesh = GetComponent<tk2dTextMesh>();
        }
        JalreFen.Singleton<LanguageCatalogue>.Instance.OnLanguageChanged += OnLanguageChanged;
        SetText();
    }

    private void SetText()
    {
        var langString = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_keyFormat);
        // One argument per key, in m_keys order; no keys gives an empty array.
        ProcessedLanguageData.ProcessedString[] args = new ProcessedLanguageData.ProcessedString[m_keys.Length];

        for(int i = 0; i < m_keys.Length; ++i)
        {
            args[i] = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_keys[i]).GetProcessed();
        }

        m_textMesh.SetText(langString.GetProcessed(args));
    }

    void OnDestroy()
    {
        JalreFen.Singleton<LanguageCatalogue>.Instance.OnLanguageChanged -= OnLanguageChanged;
    }

    void OnLanguageChanged()
    {
        SetText();
    }
}
