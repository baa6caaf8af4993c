/*
 * A button that queues a self-heal instruction for the panel's character. It is enabled each frame
 * only while the character's current health total is below its max health.
 */
using UnityEngine;

public class HealSelfButton : MonoBehaviour {
    [SerializeField]
    private CarryableItemPanel m_panel;
    [SerializeField]
    private StandardButton m_button;

    // Use this for initialization
    void Start()
    {
        m_button.OnClick += StartHealBehaviour;
    }

    void StartHealBehaviour()
    {
        m_panel.GetCharacter().GetInstructionRunner().QueueAction(new CharacterInstructionHealSelf(m_panel.GetCharacter(), 3), true);
    }

    void Update ()
{
        bool canHeal = (m_panel.GetCharacter().GetHealthState().GetCurrentHealthTotal() < m_panel.GetCharacter().GetHealthState().GetMaxHealth());
        m_button.SetInteractionEnabled(canHeal);
    }
}
