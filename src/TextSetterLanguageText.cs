/*
 * Shows one catalogue string by key on a TextSetter, falling back to this object's tk2dTextMesh
 * when none is assigned. It sets the text in Awake and again on every language change, and
 * unsubscribes in OnDestroy.
 */
using UnityEngine;

public class TextSetterLanguageText : MonoBehaviour
{
    [SerializeField]
    [NamedText]
    private string m_key;

    [SerializeField]
    private TextSetter m_textMesh;

    void Awake()
    {
        if(m_textMesh == null)
        {
            m_textMesh = GetComponent<tk2dTextMesh>();
        }
        JalreFen.Singleton<LanguageCatalogue>.Instance.OnLanguageChanged += OnLanguageChanged;
        SetText();
    }

    private void SetText()
    {
        var langString = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_key);
        m_textMesh.SetText(langString.GetProcessed());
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
