/*
 * Shows a button's press, highlight and enabled states by swapping sprite names, text colours and
 * a text offset, and posts audio events on press and on click. The down and highlighted flags
 * together choose the background sprite, so each handler that changes one of them picks the sprite
 * from both; disabling overrides both with the disabled sprite. When m_setDefaultNamedText is set,
 * the button shows a named text and reapplies it on every language change until SetText replaces
 * it. UpdateSize fits the collider, background, hover sprite and text wrap width to m_size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;

public class TwoStateButton : UISelectable
{
    [SerializeField] private tk2dBaseSprite m_backgroundSprite;
    [SerializeField] private TextSetter m_textSetter;
    [SerializeField] private Transform m_textSetterBumpNode;

    [SerializeField] private Color m_backgroundTintEnabled = Color.white;
    [SerializeField] private Color m_backgroundTintDisabled = Color.white;

    [SerializeField] private Color m_textColorStandard = Color.white;
    [SerializeField] private Color m_textColorDown = Color.white;
    [SerializeField] private Color m_textColorHighlight = Color.white;
    [SerializeField] private Color m_textColorDisabled = Color.white;

    [SerializeField, NamedText] private string m_defaultNamedText;
    [SerializeField] private bool m_setDefaultNamedText;

    [SerializeField] private string m_spriteStandard;
    [SerializeField] private string m_spriteHighlight;
    [SerializeField] private string m_spriteDown;
    [SerializeField] private string m_spriteDownHighlight;
    [SerializeField] private string m_spriteDisabled;

    [SerializeField] private Vector3 m_textDownOffset;
    [SerializeField] private Vector2 m_size;
    [SerializeField] private Vector2 m_textSizePaddingTotal;
    [SerializeField] private Vector2 m_hoverSizePaddingTotal;

    [SerializeField] private string m_audioEventOnDownPress;
    [SerializeField] private string m_audioEventOnSuccessfulClick;

    [SerializeField] private GameObject m_hoverHierarchy;

    /// <summary>
    /// True while RefreshDefaultText is subscribed to language changes; OnDestroy and SetText check
    /// it before unsubscribing.
    /// </summary>
    private bool m_isRegisteredForUpdate = false;

    private bool m_isHighlighted = false;
    private bool m_isDown = false;
    private bool m_isHovered = false;

    public Vector2 GetSize() { return m_size; }

    private void Awake()
    {
        m_textSetter.SetColor(m_textColorStandard);
        if(m_setDefaultNamedText)
        {
            m_textSetter.SetTextFromLanguageString(m_defaultNamedText);
            JalreFen.Singleton<LanguageCatalogue>.Instance.OnLanguageChanged += RefreshDefaultText;
            m_isRegisteredForUpdate = true;
        }
    }
    
    public override void PressDown()
    {
        m_isDown = true;
        m_textSetter.SetColor(m_textColorDown);
        // Down and highlighted uses m_spriteDownHighlight, down alone uses m_spriteDown,
        // highlighted alone uses m_spriteHighlight, and neither uses m_spriteStandard.
        m_backgroundSprite.SetSprite(m_isHighlighted ? m_spriteDownHighlight : m_spriteDown);

        // The text moves through its bump node. PressUp, Release and both enable-change branches
        // put it back at zero.
        m_textSetterBumpNode.transform.localPosition = m_textDownOffset;

        WingroveRoot.Instance.PostEvent(m_audioEventOnDownPress);
    }

    public override void PressUp()
    {
        m_isDown = false;
        m_textSetter.SetColor(m_textColorStandard);
        m_backgroundSprite.SetSprite(m_isHighlighted ? m_spriteHighlight : m_spriteStandard);

        m_textSetterBumpNode.transform.localPosition = Vector3.zero;

        WingroveRoot.Instance.PostEvent(m_audioEventOnSuccessfulClick);

        // Only PressUp clicks. Release resets the same visuals without the click sound or
        // DoOnClick.
        DoOnClick();
    }

    public override void Release()
    {
        m_isDown = false;
        m_textSetter.SetColor(m_textColorStandard);
        m_backgroundSprite.SetSprite(m_isHighlighted ? m_spriteHighlight : m_spriteStandard);

        m_textSetterBumpNode.transform.localPosition = Vector3.zero;
    }

    public void SetHighlighted(bool highlighted)
    {
        // The visuals change only when the value differs and interaction is enabled, but the flag
        // is stored either way, so re-enabling picks the correct highlight sprite. The text takes
        // the highlight or standard colour even while the button is down.
        if (m_isHighlighted != highlighted && m_interactionEnabled)
        {
            if (m_isDown)
            {
                m_backgroundSprite.SetSprite(highlighted ? m_spriteDownHighlight : m_spriteDown);
            }
            else
            {
                m_backgroundSprite.SetSprite(highlighted ? m_spriteHighlight : m_spriteStandard);
            }
            m_textSetter.SetColor(highlighted ? m_textColorHighlight : m_textColorStandard);
        }
        m_isHighlighted = highlighted;
    }

    public override void HoverOver()
    {
        base.HoverOver();
        m_isHovered = true;
        m_hoverHierarchy.SetActive(true);
    }

    public override void HoverOff()
    {
        base.HoverOff();
        m_isHovered = false;
        m_hoverHierarchy.SetActive(false);
    }

    private void OnDestroy()
    {
        if(m_isRegisteredForUpdate)
        {
            JalreFen.Singleton<LanguageCatalogue>.Instance.OnLanguageChanged -= RefreshDefaultText;
        }
    }

    private void RefreshDefaultText()
    {
        if (m_setDefaultNamedText)
        {
            m_textSetter.SetTextFromLanguageString(m_defaultNamedText);
        }
    }

    public virtual void SetText(ProcessedLanguageData.ProcessedString textToSet)
    {
        m_textSetter.SetText(textToSet);
        // Custom text stops following language changes, so the default text cannot overwrite it.
        if (m_isRegisteredForUpdate)
        {
            JalreFen.Singleton<LanguageCatalogue>.Instance.OnLanguageChanged -= RefreshDefaultText;
        }
        m_isRegisteredForUpdate = false;
    }

    public override void OnInteractionEnabledChange(bool enabledChange)
    {
        // Both branches clear the down state. Enabling picks the sprite from the highlight flag;
        // disabling ignores that flag.
        if (enabledChange)
        {
            m_isDown = false;
            m_textSetter.SetColor(m_textColorStandard);
            m_backgroundSprite.SetSprite(m_isHighlighted ? m_spriteHighlight : m_spriteStandard);

            m_textSetterBumpNode.transform.localPosition = Vector3.zero;
        }
        else
        {
            m_isDown = false;
            m_textSetter.SetColor(m_textColorDisabled);
            m_backgroundSprite.SetSprite(m_spriteDisabled);

            m_textSetterBumpNode.transform.localPosition = Vector3.zero;
        }
    }

    // FRAMEWORK FUNCTIONS

    /// <summary>
    /// Called upon editor updates (or through another MonoBehaviour that wants to encapsulate this class)
    /// Used to test the design size of various elements contained within this button.
    /// </summary>
    /// <returns>A list of changed GameObjects to signal a prefab update</returns>
    public List<UnityEngine.Object> UpdateSize()
    {
        List<UnityEngine.Object> changedObjects = new List<UnityEngine.Object>();

        BoxCollider collider = GetComponent<BoxCollider>();

        if (collider != null)
        {
            // A zero collider depth is raised to 1 and other depths are kept. For example, size
            // (0,0,0) with m_size (200,40) becomes (200,40,1).
            if (collider.size.x != m_size.x || collider.size.y != m_size.y || collider.size.z == 0)
            {
                collider.size = new Vector3(m_size.x, m_size.y, Mathf.Max(1, collider.size.z));
                changedObjects.Add(collider);
            }
        }

        // Each step runs only when its component exists with the expected type and skips it
        // otherwise; m_hoverHierarchy itself must be assigned.
        tk2dSlicedSprite spr = m_backgroundSprite as tk2dSlicedSprite;
        if (spr != null)
        {
            if (spr.dimensions.x != m_size.x || spr.dimensions.y != m_size.y)
            {
                spr.dimensions = m_size;
                changedObjects.Add(spr);
            }
        }

        tk2dSlicedSprite hover = m_hoverHierarchy.GetComponent<tk2dSlicedSprite>();
        if(hover != null)
        {
            // The hover sprite is inset by the padding total: m_size (200,40) with padding (10,10)
            // gives (190,30).
            if (hover.dimensions.x != m_size.x - m_hoverSizePaddingTotal.x || hover.dimensions.y != m_size.y - m_hoverSizePaddingTotal.y)
            {
                hover.dimensions = m_size - m_hoverSizePaddingTotal;
                changedObjects.Add(hover);
            }
        }

        tk2dTextMeshMulti ms = m_textSetter as tk2dTextMeshMulti;
        if (ms != null)
        {
            // The width minus padding is truncated to an int: 200 - 20.5 gives 179.
            if (ms.wordWrapWidth != (int)(m_size.x - m_textSizePaddingTotal.x))
            {
                ms.wordWrapWidth = (int)(m_size.x - m_textSizePaddingTotal.x);
                changedObjects.Add(ms);
            }
        }

        // Only the components that actually changed are listed, so an empty list means everything
        // already matched.
        return changedObjects;
    }
}
