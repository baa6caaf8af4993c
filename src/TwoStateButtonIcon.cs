using UnityEngine;
using WingroveAudio;

public class TwoStateButtonIcon : MonoBehaviour
{
    [SerializeField] private tk2dSprite m_icon;
    [SerializeField] private Transform m_textTransform;
    [SerializeField] private Transform m_iconTransform;
    [SerializeField] private float m_iconOffset;
    [SerializeField] private TwoStateButton m_button;

    public void SetIconVisible(bool isVisible)
    {
        m_iconTransform.gameObject.SetActive(isVisible);

        if (!isVisible)
        {
            m_textTransform.localPosition = Vector3.zero;
            return;
        }
        
        // icon offset is negative m_button.GetSize().x/2 to get the furthest left of the button
        // then add the offset to get the desired xpos
        m_iconTransform.localPosition = Vector3.right * (m_iconOffset - 0.5f * m_button.GetSize().x);
        m_textTransform.localPosition = Vector3.right * m_iconOffset;
    }

    public void SetIcon(string spriteId)
    {
        m_icon.SetSprite(spriteId);
    }
}
