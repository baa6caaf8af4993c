/*
 * Defines an on/off crew skill as an editor-created asset, with text keys and timing values. The
 * role catalogue grants it to everyone when the unlock-for-all flag is set, and otherwise to a
 * member whose granting role's zero-based level is at least the one-based unlock level minus one.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Crew Skill Ability Bool")]
public class CrewSkillAbilityBool : ComparableScriptableObject {
    [SerializeField]
    private string m_identifier;
    [SerializeField]
    private bool m_unlockForAll;
    [SerializeField]
    private int m_unlockLevel1Based;
    [SerializeField]
    [NamedText]
    private string m_titleNamedText;
    [SerializeField]
    private bool m_useShortTitle;
    [SerializeField]
    [NamedText]
    private string m_shortTitleNamedText;
    [SerializeField]
    [NamedText]
    private string m_descriptionNamedText;
    [SerializeField]
    private float m_duration;
    [SerializeField]
    private float m_rechargeTime;
    [SerializeField]
    private int m_levelIndex;

    public bool IsUnlockedForAll() {
        return m_unlockForAll;
    }

    public int GetLevelIndex() {
        return m_levelIndex;
    }

    public float GetDuration() {
        return m_duration;
    }

    public float GetRechargeTime() {
        return m_rechargeTime;
    }

    public override string GetIdentifierName() {
        return m_identifier;
    }

    public int GetUnlockLevel1Based() {
        return m_unlockLevel1Based;
    }

    public string GetTitleNamedText() {
        return m_titleNamedText;
    }

    /// <summary>
    /// Uses the short title only when its flag is set, else the full title.
    /// </summary>
    public string GetPanelTitleNamedText() {
        if (m_useShortTitle) {
            return m_shortTitleNamedText;
        }
        return m_titleNamedText;
    }

    public string GetDescriptionNamedText() {
        return m_descriptionNamedText;
    }
}
