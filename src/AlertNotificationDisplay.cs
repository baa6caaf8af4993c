/*
 * Shows or hides an alert hierarchy and, when enabled, swaps its sprite by index.
 */
using UnityEngine;

public class AlertNotificationDisplay : MonoBehaviour
{
    [SerializeField]
    tk2dBaseSprite m_sprite;
    [SerializeField]
    string[] m_spriteNames;
    [SerializeField]
    GameObject m_showHierarchy;
    [SerializeField]
    bool m_changeSpriteByIndex;

    public void ShowAlert(bool show, int index = 0)
    {
        m_showHierarchy.SetActive(show);

        if(m_changeSpriteByIndex)
        {
            // index must be within m_spriteNames; it defaults to 0.
            m_sprite.SetSprite(m_spriteNames[index]);
        }
    }
}
