/*
 * Popup that edits one string and reports each non-empty trimmed edit through OnTextChange. On OK
 * or Cancel it reports a final value and then dismisses itself. SetUp supplies the starting text,
 * header, length limit and virtual keyboard texts. The starting text is kept so that Cancel, or OK
 * with nothing entered, reports it again.
 */
using UnityEngine;

public class EditSingleStringPopup : MonoBehaviour
{
    /*
	 * Script to edit a string from the player, for instance station names, captains' names.
	 */

    [SerializeField]
    TextEditorButton m_textEditor;
    [SerializeField]
    TextSetter m_headerText;
    [SerializeField]
    UISelectable m_okButton;
    [SerializeField]
    UISelectable m_cancelButton;
    [SerializeField]
    JalreFen.UIPopUp m_popup;

    string m_currentText;
    string m_firstText;

    /// <summary>
    /// May fire several times per popup: once on each accepted edit and once more when the popup is
    /// closed.
    /// </summary>
    public event System.Action<string> OnTextChange;

    private void Awake()
    {
        m_okButton.OnClick += () =>
        {
            if(string.IsNullOrEmpty(m_currentText))
            {
                if(OnTextChange!=null)
                {
                    OnTextChange(m_firstText);
                }
            }
            else
            {
                if (OnTextChange != null)
                {
                    OnTextChange(m_currentText);
                }
            }
            JalreFen.Singleton<JalreFen.UIPopupManager>.Instance.DismissCurrentPopup();
        };

        m_cancelButton.OnClick += () =>
        {
            if (OnTextChange != null)
            {
                OnTextChange(m_firstText);
            }
            JalreFen.Singleton<JalreFen.UIPopupManager>.Instance.DismissCurrentPopup();
        };

        m_textEditor.OnTextIsChanged += UpdateText;
    }

    private void UpdateText(string text)
    {
        // Whitespace-only input becomes empty and is ignored, and the editor is reset to the last
        // accepted text.
        text = text.Trim();
        if(text!="")
        {
            if (OnTextChange != null)
            {
                OnTextChange(text);
            }
            m_currentText = text;
        }

        m_textEditor.SetText(m_currentText);
    }

    public void SetUp(string inText, ProcessedLanguageData.ProcessedString headerText, int maxChars, string virtualKeyboardHeader, string virtualKeyboardSubtext)
    {
        m_currentText = inText;

        m_textEditor.SetMaxLength(maxChars);
        m_textEditor.SetText(inText);
        m_firstText = inText;

        m_textEditor.SetVirtualKeyboardText(virtualKeyboardHeader, virtualKeyboardSubtext);
        m_headerText.SetText(headerText);
    }    
}
