/*
 * Burns characters standing in a fire piece's trigger. Trigger enter and exit keep the list of
 * avatars inside; each Tick, while the fire is full, damages each of them by the fire's intensity
 * scaled down with distance, then drops destroyed avatars.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnBoardFireDamageCollider : MonoBehaviour, UpdateList.ManualUpdateable {
    [SerializeField]
    private OnBoardFirePiece m_fire;

    [SerializeField]
    private float m_minDistance = 0.75f;

    [SerializeField]
    private float m_maxDistance = 2f;

    private List<CharacterAvatar> m_currentlyBurning = new List<CharacterAvatar>();

    /// <summary>
    /// Forwards to the fire piece; its result is discarded.
    /// </summary>
    public void DoPartExtinguish(float extinguishAmount)
    {
        m_fire.PartExtinguish(extinguishAmount);
    }

    void OnTriggerEnter(Collider other)
    {
        var characterTrigger = other.GetComponent<CharacterTrigger>();

        if (characterTrigger != null)
        {
            m_currentlyBurning.Add(characterTrigger.GetCharacterAvatar());
        }
    }

    void OnTriggerExit(Collider other)
    {
        var characterTrigger = other.GetComponent<CharacterTrigger>();

        if (characterTrigger != null)
        {
            m_currentlyBurning.Remove(characterTrigger.GetCharacterAvatar());
        }
    }

    void OnEnable()
    {
        UpdateList.RegisterUpdate(this);
    }

    void OnDisable()
    {
        UpdateList.DeregisterUpdate(this);
        // Clearing here means a re-enabled collider starts with an empty list.
        m_currentlyBurning.Clear();
    }

    public void Tick()
    {
        foreach(var characterAvatar in m_currentlyBurning) {
            if (characterAvatar != null)
            {
                if (characterAvatar.GetFireController() != null && m_fire.IsFireFull())
                {
                    float distance = (characterAvatar.transform.position - this.transform.position).magnitude;
                    // Shield rises from 0 at m_minDistance to 1 at m_maxDistance: with 0.75 and 2,
                    // a character 1.375 away takes half the intensity, one at 0.75 or closer takes
                    // all of it, and one at 2 or beyond takes none.
                    float protectiveShield = Mathf.Clamp01(Mathf.InverseLerp(m_minDistance, m_maxDistance, distance));

                    if (protectiveShield < 1f)
                    {
                        characterAvatar.GetFireController().TakeFireDamage(m_fire.GetIntensity() * (1f - protectiveShield));
                    }
                }
            }
        }

        // Any null ones stop them
        while (m_currentlyBurning.Contains(null))
        {
            // Destroyed avatars compare equal to null in Unity; they are removed after the loop
            // because removing inside the foreach would throw.
            m_currentlyBurning.Remove(null);
        }
    }
}
