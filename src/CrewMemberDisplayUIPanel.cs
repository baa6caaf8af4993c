/*
 * Shows one crew member's status tile on the HUD, bound to a CharacterAvatar by Setup and redrawn
 * every frame through the manual UpdateList while the panel is enabled. Tick reads the character's
 * health state, movement mode, mission controller, the selection held by ContextControl and the
 * SpeechPrioritiser, then turns those readings into bar values, indicator toggles, icons,
 * overlays, a speech bubble and a background colour. Setup should run before the first Tick,
 * because Tick reads the bound character without a null check. Setup also takes a use on a pooled
 * portrait texture, which is given back on the next Setup or in OnDestroy.
 */
using JalreFen;
using GarvoFen;
using UnityEngine;
using Common;
using UnityEngine.UI;

public class CrewMemberDisplayUIPanel : MonoBehaviour, UpdateList.ManualUpdateable
{
    /// <summary>
    /// The three bars are drawn as stacked layers over one another: health alone, health plus
    /// oxygen damage, then health plus oxygen plus radiation damage, each as a fraction of max
    /// health.
    /// </summary>
    [SerializeField] private IProgressBar m_healthBar = null;
    [SerializeField] private IProgressBar m_oxygenBar = null;
    [SerializeField] private IProgressBar m_radiationBar = null;

    [SerializeField] private GameObject m_selectedHighlight = null;
    [SerializeField] private UISelectable m_selectButton = null;

    /// <summary>
    /// Every sprite in this array gets the same icon, either the current station's icon or, failing
    /// that, the carried item's icon.
    /// </summary>
    [SerializeField] private tk2dBaseSprite[] m_currentStationIcons = null;

    [SerializeField] private GameObject m_speechHierarchy = null;
    [SerializeField] private tk2dTextMeshMulti m_speechTextMesh = null;
    [SerializeField] private tk2dTextMeshMulti m_numberTextMesh = null;
    [SerializeField] private tk2dTextMeshMulti m_nameTextMesh = null;

    [SerializeField] private Renderer m_portraitRenderer;
    [SerializeField] private Renderer m_portraitRendererDead;
    [SerializeField] private CrewMemberRoleDisplay m_roleDisplay = null;
    [SerializeField] private tk2dRadialSprite m_progressSprite = null;

    [SerializeField] private FlashManager m_flashManager = null;

    [SerializeField] private GameObject m_incapacitatedCountdown = null;
    [SerializeField] private TextSetter m_incapacitatedCountdownNumberText = null;

    [SerializeField] private GameObject m_deadDisplay = null;

    [SerializeField] private SetActiveWrapper m_radiationDamageActive = null;
    [SerializeField] private SetActiveWrapper m_oxygenDamageActive = null;
    [SerializeField] private SetActiveWrapper m_looseInSpaceActive = null;

    [SerializeField] private SetActiveWrapper m_oxygenDamageTimerActive = null;
    [SerializeField] private TextSetter m_oxygenTimer = null;

    [SerializeField] private SetActiveWrapper m_actionProgress = null;
    [SerializeField] private tk2dBaseSprite[] m_actionProgressIcons = null;

    [SerializeField] private SetActiveWrapper m_selectedSetActive = null;
    [SerializeField] private SetActiveWrapper m_stationIconSetActive = null;
    [SerializeField] private SetActiveWrapper m_deadDisplaySetActive = null;
    [SerializeField] private SetActiveWrapper m_incapacitatedSetActive = null;

    [SerializeField] private SetActiveWrapper m_backgroundDefault = null;
    [SerializeField] private SetActiveWrapper m_backgroundInDanger = null;

    /// <summary>
    /// Shown only while the character can be selected; the set below is shown only while it cannot.
    /// </summary>
    [SerializeField] private SetActiveWrapper[] m_skillIconsSelectable = null;
    [SerializeField] private SetActiveWrapper[] m_skillIconsNotSelectable = null;

    /// <summary>
    /// Reusable localised number formatters, refilled by SetValue before each GetProcessed.
    /// </summary>
    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_indexText = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_incapCountdown = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
    private ProcessedLanguageDataHelpers.ProcessedLanguageTime m_oxygenCountdown = new ProcessedLanguageDataHelpers.ProcessedLanguageTime(true);

    /// <summary>
    /// Seconds of frame time the speech bubble has stayed active with no current request; Tick
    /// hides the bubble once this passes 5.
    /// </summary>
    private float m_safeSpeechDisable = 0;

    /// <summary>
    /// Set by Setup and read by Tick and SelectCharacter.
    /// </summary>
    private CharacterAvatar m_relatedCharacter = null;

    private void Awake()
    {
        // Clicking the panel asks ContextControl to make the bound character the selected crew
        // character.
        m_selectButton.OnClick += SelectCharacter;

        // The speech bubble starts hidden and only appears when Tick sees a speech request.
        m_speechHierarchy.SetActive(false);

        // Initial visibility: alive, not incapacitated, station icon shown, not selected, no
        // danger indicators; Tick adjusts all of these from the first frame.
        m_deadDisplaySetActive.Init(false);
        m_incapacitatedSetActive.Init(false);
        m_stationIconSetActive.Init(true);
        m_selectedSetActive.Init(false);
        m_radiationDamageActive.Init(false);
        m_oxygenDamageActive.Init(false);
        m_looseInSpaceActive.Init(false);
    }

    private void SelectCharacter()
    {
        Singleton<ContextControl>.Instance.SelectCrewCharacter(m_relatedCharacter);
    }

    /// <summary>
    /// The last speech request Tick acted on, compared by reference each frame so the jabber sound
    /// and bubble text start only when the request changes.
    /// </summary>
    SpeechPrioritiser.SpeechRequestActive m_currentlyShowingSpeechReq = null;
    
    public void Setup(int number, CharacterAvatar ca)
    {
        m_relatedCharacter = ca;
        m_roleDisplay.Setup(ca.GetCrewMemberData());
        m_indexText.SetValue(number);
        m_numberTextMesh.SetText(m_indexText.GetProcessed());
        m_nameTextMesh.SetText(ca.GetCrewMemberData().GetSecondName());

        // Giving back the previous texture keeps the pool's use count balanced when the same panel
        // is set up again for another character.
        if(m_currentPortraitTexture != null)
        {
            m_currentPortraitTexture.StopUse();
            m_currentPortraitTexture = null;
        }
        
        m_currentPortraitTexture = ca.GetCrewMemberData().GetPortraitPictureTexture();
        m_currentPortraitTexture.Use();

        // Each renderer's material is cloned before the texture is set, so this panel's portrait
        // does not change the material shared with other renderers; each Setup clones again from
        // the current material.
        m_portraitRenderer.sharedMaterial = Instantiate(m_portraitRenderer.sharedMaterial);
        m_portraitRenderer.sharedMaterial.mainTexture = m_currentPortraitTexture.GetTexture();

        m_portraitRendererDead.sharedMaterial = Instantiate(m_portraitRendererDead.sharedMaterial);
        m_portraitRendererDead.sharedMaterial.mainTexture = m_currentPortraitTexture.GetTexture();

        // The panel's flashes follow the character's own FlashManager.
        m_flashManager.SetInheritFrom(ca.GetFlashManager());
    }

    /// <summary>
    /// The pooled portrait texture this panel holds a use on; null until the first Setup.
    /// </summary>
    private JalreFen.TexturePool.ActiveTexture m_currentPortraitTexture = null;

    /// <summary>
    /// Returns the held texture use so the pool can release it.
    /// </summary>
    private void OnDestroy()
    {
        if(m_currentPortraitTexture != null)
        {
            m_currentPortraitTexture.StopUse();
        }
    }

    /// <summary>
    /// Tick runs only while the panel is enabled, since registration is tied to OnEnable and
    /// OnDisable.
    /// </summary>
    private void OnEnable()
    {
        UpdateList.RegisterUpdate(this);
    }

    private void OnDisable()
    {
        UpdateList.DeregisterUpdate(this);
    }

    /// <summary>
    /// Last hover state pushed to the select button, so HoverOver and HoverOff fire only on a
    /// change rather than every frame.
    /// </summary>
    private bool m_isGamepadHovering = false;

    
    public void Tick()
    {
        CharacterHealthState chs = m_relatedCharacter.GetHealthState();

        bool needRedness = false;

        float healthTotal = chs.GetCurrentHealthTotal();
        float radiationDamage = chs.GetRadiationDamage();
        float oxygenDamage = chs.GetOxygenDamage();
        float maxHealth = chs.GetMaxHealth();

        // Damage amounts are clipped so the stacked bars never pass max health. Example: max 100,
        // health 70, oxygen 40, radiation 20 gives oxygen 30, then 70 + 30 + 20 > 100, so
        // radiation becomes 0; bars read 0.7, 1.0, 1.0.
        if (healthTotal + oxygenDamage > maxHealth)
        {
            oxygenDamage = maxHealth - healthTotal;
        }

        if (healthTotal + oxygenDamage + radiationDamage > maxHealth)
        {
            radiationDamage = maxHealth - (healthTotal + oxygenDamage);
        }

        // Only the Normal state shows bars; Incapacitated and Dead empty all three.
        if (chs.GetCurrentState() == CharacterHealthState.CharacterState.Normal)
        {
            m_healthBar.SetValue(healthTotal / maxHealth);
            m_oxygenBar.SetValue((healthTotal + oxygenDamage) / maxHealth);
            m_radiationBar.SetValue((healthTotal + oxygenDamage + radiationDamage) / maxHealth);
        }
        else
        {
            m_healthBar.SetValue(0);
            m_oxygenBar.SetValue(0);
            m_radiationBar.SetValue(0);
        }

        // The radiation indicator stays on for a quarter of a second after each radiation hit.
        if (chs.GetTimeSinceRadiationDamage() < 0.25f)
        {
            m_radiationDamageActive.SetActiveFast(true);
        }
        else
        {
            m_radiationDamageActive.SetActiveFast(false);
        }

        // Drifting loose outside the ship always shows the loose indicator, and marks the tile as
        // in danger unless the carried item is a space suit.
        if(m_relatedCharacter.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.ExternalLoose)
        {
            m_looseInSpaceActive.SetActiveFast(true);

            if (m_relatedCharacter.GetInMissionController().GetCurrentCarriedItem() == null || m_relatedCharacter.GetInMissionController().GetCurrentCarriedItem().GetItemCategory() != CarryableItem.CarryableItemCategory.SpaceSuit)
            {
                needRedness = true;
            }
        }
        else
        {
            m_looseInSpaceActive.SetActiveFast(false);
        }
        
        // While oxygen damage is to be shown, a positive resist timer shows the countdown in whole
        // seconds (floored) in place of the damage icon; once the timer reaches 0 the damage icon
        // takes over.
        if(chs.ShouldShowOyxgenDamage())
        {
            if(chs.GetOyxgenResistTimerNormalised() > 0)
            {
                m_oxygenDamageActive.SetActiveFast(false);
                m_oxygenDamageTimerActive.SetActiveFast(true);

                m_oxygenCountdown.SetTimeValues(Mathf.FloorToInt(chs.GetOyxgenResistTimer()));
                m_oxygenTimer.SetText(m_oxygenCountdown.GetProcessed());
            }
            else
            {
                m_oxygenDamageActive.SetActiveFast(true);
                m_oxygenDamageTimerActive.SetActiveFast(false);
            }
        }
        else
        {
            m_oxygenDamageActive.SetActiveFast(false);
            m_oxygenDamageTimerActive.SetActiveFast(false);
        }

        bool isActionInProgress = m_relatedCharacter.GetInMissionController().IsActionInProgress();

        if(isActionInProgress)
        {
            m_actionProgress.SetActiveFast(true);
            float progress = m_relatedCharacter.GetInMissionController().GetCurrentActionProgress();

            // A progress of exactly 0 draws the radial sprite as full rather than empty.
            if(progress == 0)
            {
                m_progressSprite.SetValue(1);
            }
            else
            {
                m_progressSprite.SetValue(progress);
            }

            foreach (tk2dBaseSprite iconToSet in m_actionProgressIcons)
            {
                iconToSet.SetSprite(m_relatedCharacter.GetInMissionController().GetProgressActionIcon());
            }
        }
        else
        {
            m_actionProgress.SetActiveFast(false);
        }

        bool isGamepadHovering = false;
        
        // The highlight follows ContextControl's selection; the gamepad hover look is used only
        // when this character is selected and selection mode is on.
        if (Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter() == m_relatedCharacter)
        {
            m_selectedSetActive.SetActiveFast(true);

            if (Singleton<ContextControl>.Instance.IsInSelectionMode())
            {
                isGamepadHovering = true;
            }
        }
        else
        {
            m_selectedSetActive.SetActiveFast(false);
        }

        if (isGamepadHovering != m_isGamepadHovering)
        {
            m_isGamepadHovering = isGamepadHovering;

            if (isGamepadHovering)
            {
                m_selectButton.HoverOver();
            }
            else
            {
                m_selectButton.HoverOff();
            }
        }
        
        // Icon priority: current station, then no icon while an action runs, then the carried
        // item, else hidden. The Incapacitated and Dead cases below hide it again whatever was
        // chosen here.
        if (m_relatedCharacter.GetInMissionController().GetCurrentStation() != null)
        {
            foreach (tk2dBaseSprite iconToSet in m_currentStationIcons)
            {
                iconToSet.SetSprite(m_relatedCharacter.GetInMissionController().GetCurrentStation().GetStationIcon());
            }
            
            m_stationIconSetActive.SetActiveFast(true);
        }
        else if (isActionInProgress)
        {
            m_stationIconSetActive.SetActiveFast(false);
        }
        else if (m_relatedCharacter.GetInMissionController().GetCurrentCarriedItem() != null)
        {
            foreach(tk2dBaseSprite iconToSet in m_currentStationIcons)
            {
                iconToSet.SetSprite(m_relatedCharacter.GetInMissionController().GetCurrentCarriedItem().GetIcon());
            }
            
            m_stationIconSetActive.SetActiveFast(true);
        }
        else
        {
            m_stationIconSetActive.SetActiveFast(false);
        }

        // Backgrounds set in this switch are overwritten by the selectability check at the end of
        // Tick.
        switch (chs.GetCurrentState())
        {
            case CharacterHealthState.CharacterState.Normal:
            {
                m_backgroundDefault.SetActiveFast(true);
                m_backgroundInDanger.SetActiveFast(false);
                
                m_deadDisplaySetActive.SetActiveFast(false);
                m_incapacitatedSetActive.SetActiveFast(false);
                break;
            }

            case CharacterHealthState.CharacterState.Incapacitated:
            {
                m_backgroundDefault.SetActiveFast(false);
                m_backgroundInDanger.SetActiveFast(true);
                
                m_stationIconSetActive.SetActiveFast(false);
                
                m_deadDisplaySetActive.SetActiveFast(false);
                m_incapacitatedSetActive.SetActiveFast(true);
                
                // The countdown to death is floored to whole seconds before display.
                m_incapCountdown.SetValue(Mathf.FloorToInt(chs.GetTimeUntilDead()));
                
                m_incapacitatedCountdownNumberText.SetText(m_incapCountdown.GetProcessed());
                needRedness = true;
                break;
            }

            case CharacterHealthState.CharacterState.Dead:
            {
                m_backgroundDefault.SetActiveFast(false);
                m_backgroundInDanger.SetActiveFast(true);
                
                m_portraitRenderer.gameObject.SetActive(false);
                // Dead swaps the live portrait renderer for the dead one.
                m_portraitRendererDead.gameObject.SetActive(true);

                m_stationIconSetActive.SetActiveFast(false);
                m_deadDisplaySetActive.SetActiveFast(true);
                m_incapacitatedSetActive.SetActiveFast(false);

                needRedness = true;
                break;
            }
        }

        SpeechPrioritiser.SpeechRequestActive curSpeech = Singleton<SpeechPrioritiser>.Instance.GetCurrentSpeechFor(m_relatedCharacter.GetCrewMemberData());

        // A new request, or the end of one, is handled once; an unchanged request does nothing
        // here.
        if (m_currentlyShowingSpeechReq != curSpeech)
        {
            m_currentlyShowingSpeechReq = curSpeech;

            if(m_currentlyShowingSpeechReq != null)
            {
                // A yelp request passes the appearance's yelp event and the yelp setting as well
                // as the jabber event.
                if(curSpeech.IsYelp())
                {
                    Singleton<Jabberer>.Instance.StartJabberYelp(m_relatedCharacter.GetCrewMemberData().GetAppearance().GetJabberEvent(), "SPEECH_SHIP_INTERNAL_START", m_relatedCharacter.GetCrewMemberData().GetAppearance().GetYelpEvent(), "SPEECH_SHIP_INTERNAL_END", gameObject, Singleton<Jabberer>.Instance.GetYelpSetting());

                }
                else
                {
                    Singleton<Jabberer>.Instance.StartJabber(m_relatedCharacter.GetCrewMemberData().GetAppearance().GetJabberEvent(), "SPEECH_SHIP_INTERNAL_START", "SPEECH_SHIP_INTERNAL_END", gameObject, Singleton<Jabberer>.Instance.GetStandardSetting());
                }
                
                m_speechHierarchy.CustomActivate(true);

                m_speechTextMesh.SetText(m_currentlyShowingSpeechReq.GetText());
            }
            else
            {
                m_currentlyShowingSpeechReq = null;
                m_speechHierarchy.CustomActivate(false);
                m_safeSpeechDisable = 0;
            }
        }

        // Fallback: if the bubble is still active with no request, it is forced off after more
        // than 5 seconds of accumulated frame time, and the counter resets.
        if (m_currentlyShowingSpeechReq == null && m_speechHierarchy.activeInHierarchy)
        {
            m_safeSpeechDisable += Time.deltaTime;

            if(m_safeSpeechDisable > 5.0f)
            {
                m_safeSpeechDisable = 0;
                m_speechHierarchy.CustomActivate(false);
            }
        }

        // Selectability drives the button's interaction state and which set of skill icons is
        // shown.
        bool isSelectable = m_relatedCharacter.CanSelect();
        m_selectButton.SetInteractionEnabled(isSelectable);

        foreach(SetActiveWrapper isai in m_skillIconsSelectable)
        {
            isai.SetActiveFast(isSelectable);
        }

        foreach (SetActiveWrapper isai in m_skillIconsNotSelectable)
        {
            isai.SetActiveFast(!isSelectable);
        }

        // A selectable character always gets the default background. An unselectable one turns red
        // only when needRedness was set: loose in space without a suit, incapacitated, or dead.
        if(isSelectable == false)
        {
            m_backgroundInDanger.SetActiveFast(needRedness);
            m_backgroundDefault.SetActiveFast(!needRedness);
        }
        else
        {
            m_backgroundInDanger.SetActiveFast(false);
            m_backgroundDefault.SetActiveFast(true);
        }
    }
}
