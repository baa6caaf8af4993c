/*
 * Base for text components: subclasses implement SetText, and SetTextFromLanguageString looks a
 * key up in the LanguageCatalogue singleton.
 */
using UnityEngine;

public abstract class TextSetter : MonoBehaviour
{

    public abstract void SetText(ProcessedLanguageData.ProcessedString text);

    public virtual void SetColor(Color c)
    {

    }

    public void SetTextFromLanguageString(string languageKey)
    {
        this.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(languageKey).GetProcessed());
    }

}
