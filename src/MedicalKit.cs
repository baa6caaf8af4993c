/*
 * Remembers who picked the kit up; once the used charges reach m_charges, that carrier drops the
 * kit and its object is destroyed, so with 0 charges the first use destroys it.
 */
using UnityEngine;

public class MedicalKit : MonoBehaviour
{
    [SerializeField]
    CarryableItem m_item;
    [SerializeField]
    int m_charges;

    int m_chargesUsed;

    CharacterAvatar m_carriedBy;

    private void Awake()
    {
        m_item.OnPickUp += new System.Action<CharacterAvatar>(OnPickup);
    }

    void OnPickup(CharacterAvatar obj)
    {
        m_carriedBy = obj;
    }

    public void UseCharge()
    {
        m_chargesUsed++;

        if(m_chargesUsed >= m_charges)
        {
            m_item.Drop(m_carriedBy);
            Destroy(gameObject);
        }
    }
}
