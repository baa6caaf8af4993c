using UnityEngine;

/// <summary>
/// Panel shown for a crew member carrying an item; its buttons act for that crew member.
/// </summary>
public class CarryableItemPanel : MonoBehaviour
{
    private CharacterAvatar m_character;

    public void SetUp(CharacterAvatar forCharacter, CarryableItem item)
    {
        m_character = forCharacter;
    }

    public CharacterAvatar GetCharacter()
    {
        return m_character;
    }
}
