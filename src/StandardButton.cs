/*
 * A button that switches among three looks (standard, down and disabled), each a background sprite
 * name, a text colour and a text offset applied together by ShowLook. PressDown marks the button
 * as held, shows the down look and posts the down sound; PressUp restores the standard look and
 * counts a click only if the held mark is still set. Release and any change of enabled state clear
 * that mark, so a press they interrupt never becomes a click. Hovering turns the hover object on
 * and off.
 */
using UnityEngine;
using WingroveAudio;

/// <summary>
/// Plain button: a background sprite and text that change for the standard, down and disabled
/// looks, a hover object, and press and click sounds. A click is a press up after a press down.
/// </summary>
public class StandardButton : UISelectable
{
    [SerializeField] private tk2dBaseSprite m_backgroundSprite;
    [SerializeField] private TextSetter m_textSetter;
    [SerializeField] private Transform m_textSetterBumpNode;

    [SerializeField] private Color m_textColorStandard = Color.white;
    [SerializeField] private Color m_textColorDown = Color.white;
    [SerializeField] private Color m_textColorDisabled = Color.white;

    [SerializeField] private string m_spriteStandard;
    [SerializeField] private string m_spriteDown;
    [SerializeField] private string m_spriteDisabled;

    [SerializeField] private Vector3 m_textDownOffset;

    [SerializeField] private string m_audioEventOnDownPress;
    [SerializeField] private string m_audioEventOnSuccessfulClick;

    [SerializeField] private GameObject m_hoverHierarchy;

    /// <summary>
    /// Set only by PressDown and cleared by PressUp, Release and OnInteractionEnabledChange; it is
    /// the single test PressUp uses to decide whether to click.
    /// </summary>
    private bool m_isDown = false;

    public void SetText(ProcessedLanguageData.ProcessedString textToSet)
    {
        m_textSetter.SetText(textToSet);
    }

    public override void PressDown()
    {
        m_isDown = true;
        ShowLook(m_spriteDown, m_textColorDown, m_textDownOffset);
        WingroveRoot.Instance.PostEvent(m_audioEventOnDownPress);
    }

    public override void PressUp()
    {
        // Read before clearing, because the click test needs the state from before this press up.
        bool wasDown = m_isDown;
        m_isDown = false;
        ShowLook(m_spriteStandard, m_textColorStandard, Vector3.zero);
        if (wasDown)
        {
            WingroveRoot.Instance.PostEvent(m_audioEventOnSuccessfulClick);
            DoOnClick();
        }
    }

    public override void Release()
    {
        m_isDown = false;
        // While interaction is disabled the look is left alone, so the disabled look set on the
        // enable change stays on screen.
        if (m_interactionEnabled)
        {
            ShowLook(m_spriteStandard, m_textColorStandard, Vector3.zero);
        }
    }

    public override void HoverOver()
    {
        base.HoverOver();
        m_hoverHierarchy.SetActive(true);
    }

    public override void HoverOff()
    {
        base.HoverOff();
        m_hoverHierarchy.SetActive(false);
    }

    /// <summary>
    /// Any enable change cancels a press in progress.
    /// </summary>
    public override void OnInteractionEnabledChange(bool enabledChange)
    {
        m_isDown = false;
        if (enabledChange)
        {
            ShowLook(m_spriteStandard, m_textColorStandard, Vector3.zero);
        }
        else
        {
            ShowLook(m_spriteDisabled, m_textColorDisabled, Vector3.zero);
            m_hoverHierarchy.SetActive(false);
        }
    }

    private void ShowLook(string sprite, Color textColor, Vector3 textOffset)
    {
        m_backgroundSprite.SetSprite(sprite);
        m_textSetter.SetColor(textColor);
        // The bump node carries the text offset: the down look moves it by m_textDownOffset and
        // every other look puts it back at zero.
        m_textSetterBumpNode.localPosition = textOffset;
    }
}
