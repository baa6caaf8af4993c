/*
 * Turns a two-state button into a text field that is edited through key events. Pressing the
 * button opens editing: it highlights the button, pushes the keyboard input mask onto the UI
 * interaction stack for mouse and controller, shows the cursor and saves the current text. Each
 * key event appends or deletes a character and refreshes the text, the length counter and the
 * cursor. When typing finishes, a cancel restores the saved text, otherwise OnTextIsChanged
 * receives the new text; in both cases the mask is removed again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TextEditorButton : TwoStateButton
{
    [SerializeField] private Transform m_cursorPosition;
    [SerializeField] private tk2dTextMeshMulti m_textField;
    [SerializeField] private TextEditKeyboardInputMask m_keyboardInputMask;

    [SerializeField] private TextSetter m_maxLengthText;
    [SerializeField, NamedText] private string m_maxLengthFormat;

    [SerializeField] private int m_maxLength = 16;
    [SerializeField, NamedText] private string m_textPopupHeader;
    [SerializeField, NamedText] private string m_textPopupSubheader;

    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_currentLengthTextNum = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_maxLengthTextNum = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();

    private string m_previousText;
    private string m_currentString = string.Empty;
    /// <summary>
    /// Insertion point. SetText puts it at the end, and every insert or delete moves it together
    /// with the length, so it always equals the string length.
    /// </summary>
    private int m_currentIndex = 0;
    public event Action<string> OnTextIsChanged;

    private void Awake()
    {
        m_keyboardInputMask.OnKeyPress += OnKeyPress;
        m_keyboardInputMask.OnTypingFinished += FinishTyping;

        m_textField.maxChars = m_maxLength;
        m_maxLengthTextNum.SetValue(m_maxLength);
    }

    private void OnDestroy()
    {
    }

    public void SetVirtualKeyboardText(string textHeader, string subHeader)
    {
        m_textPopupHeader = textHeader;
        m_textPopupSubheader = subHeader;
    }

    private void FinishTyping(bool cancelled)
    {
        SetHighlighted(false);

        if (cancelled)
        {
            SetText(m_previousText);
        }
        else
        {
            OnTextIsChanged.Invoke(m_currentString);
        }

        // Removes the two filters that PressUp added.
        JalreFen.Singleton<UIInteractionStack>.Instance.RemoveUIInteractionFilterMouse(m_keyboardInputMask);
        JalreFen.Singleton<UIInteractionStack>.Instance.RemoveUIInteractionFilterController(m_keyboardInputMask);
        m_cursorPosition.gameObject.SetActive(false);
    }

    public override void SetText(ProcessedLanguageData.ProcessedString textToSet)
    {
        SetText(textToSet.GetString());
    }

    /// <summary>
    /// The current text is not shortened when the limit shrinks, and the counter shows the new
    /// maximum only at the next SetText or key press.
    /// </summary>
    public void SetMaxLength(int length)
    {
        m_maxLength = length;
        m_textField.maxChars = length;
        m_maxLengthTextNum.SetValue(m_maxLength);
    }

    public void SetText(string text)
    {
        m_currentString = text;
        m_currentIndex = m_currentString.Length;
        m_textField.SetText(new ProcessedLanguageData.ProcessedString(m_currentString));

        m_currentLengthTextNum.SetValue(m_currentString.Length);
        m_maxLengthText.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_maxLengthFormat).GetProcessed(new ProcessedLanguageData.ProcessedString[] { m_currentLengthTextNum.GetProcessed(), m_maxLengthTextNum.GetProcessed() }));

        // Every SetText also becomes the text that a cancelled edit returns to.
        m_previousText = text;
    }

    private void OnKeyPress(char c)
    {
        // At the limit, new characters are ignored but the delete below still runs: with a limit
        // of 16 and 16 characters, typing 'a' changes nothing, while code 8 leaves 15.
        if (m_currentString.Length < m_maxLength)
        {
            tk2dFontData[] fontList = ProcessedLanguageData.ProcessedString.GetReferenceFontGroup().GetFontList(ControlPromptDisplayHelpers.ControllerMapSpriteType.STEAM);
            bool charIsValid = false;
            // A character is accepted if any dictionary-based font in the reference group's list
            // contains it. Fonts without a dictionary are not consulted, so if none of them uses
            // one, only a space gets through.
            foreach (tk2dFontData f in fontList)
            {
                if (f.useDictionary)
                {
                    f.InitDictionary();
                    if (f.charDict.ContainsKey(c))
                    {
                        charIsValid = true;
                        break;
                    }
                }
            }
            if (charIsValid || c == ' ')
            {
                // Character code 8 is handled as a delete below, so it is never inserted, even
                // when a font maps it.
                if (c != 8)
                {
                    m_currentString = m_currentString.Insert(m_currentIndex, c.ToString());
                    m_currentIndex += 1;
                }
            }
        }
        if (c == 8 && m_currentIndex != 0)
        {
            // The index sits at the end, so removing from index - 1 drops only the last character:
            // "abc" at index 3 becomes "ab".
            m_currentString = m_currentString.Remove(m_currentIndex - 1);
            m_currentIndex -= 1;
        }
        
        m_textField.SetText(new ProcessedLanguageData.ProcessedString(m_currentString));
        m_currentLengthTextNum.SetValue(m_currentString.Length);
        m_maxLengthText.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_maxLengthFormat).GetProcessed(new ProcessedLanguageData.ProcessedString[] { m_currentLengthTextNum.GetProcessed(), m_maxLengthTextNum.GetProcessed() }));

        SetCursorPosition();
    }
    
    private void SetCursorPosition()
    {
        m_textField.ForceBuild();

        tk2dTextMeshMulti.FormattedString testString = new tk2dTextMeshMulti.FormattedString();
        testString.m_linebreaks = new List<int>();
        testString._string = new ProcessedLanguageData.ProcessedString(m_currentString);
        
        Vector3 textPosition = m_textField.transform.localPosition;
        
        // The cursor x is the text's local x plus the measured width of the whole string, which is
        // the end-of-string insertion point. The cursor's y and z are set to zero.
        float cursorPos = textPosition.x + m_textField.GetEstimatedMeshBoundsForString(testString).size.x;
        m_cursorPosition.transform.localPosition = new Vector3(cursorPos, 0, 0);
    }

    public override void PressDown()
    {
        base.PressDown();
    }

    public override void PressUp()
    {
        base.PressUp();

        // highlight while the virtual keyboard is up
        SetHighlighted(true);

        JalreFen.Singleton<UIInteractionStack>.Instance.AddUIInteractionFilterMouse(m_keyboardInputMask);
        JalreFen.Singleton<UIInteractionStack>.Instance.AddUIInteractionFilterController(m_keyboardInputMask);
        m_cursorPosition.gameObject.SetActive(true);
        // The text saved when editing opens; FinishTyping restores it on cancel.
        m_previousText = m_currentString;
        SetCursorPosition();
    }

    public override void Release()
    {
        base.Release();
    }
}
