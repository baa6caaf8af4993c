/*
 * Defines a crew boost asset whose value scales with level between a start and end point.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Space Crew/Crew Skill Ability Float")]
public class CrewSkillAbilityFloat : ComparableScriptableObject {
    [SerializeField]
    private string m_identifier;
    [SerializeField]
    private int m_startLevel1Based;
    [SerializeField]
    private float m_startBoost;
    [SerializeField]
    private int m_endLevel1Based;
    [SerializeField]
    private float m_endBoost;
    [SerializeField]
    [NamedText]
    private string m_titleNamedText;
    [SerializeField]
    [NamedText]
    private string m_descriptionNamedText;

    public override string GetIdentifierName() {
        return m_identifier;
    }

    /// <summary>
    /// Interpolates linearly and clamps outside the range: start level 1 at 0.1 and end level 5 at
    /// 0.5 give 0.3 at level 3, 0.1 at level 0 and 0.5 at level 9. The start and end levels must
    /// differ, as their difference is the divisor.
    /// </summary>
    public float GetAmountFor(int level1Based) {
        float lerpValue = (float)(level1Based - m_startLevel1Based) / (float)(m_endLevel1Based - m_startLevel1Based);
        return Mathf.Lerp(m_startBoost, m_endBoost, Mathf.Clamp01(lerpValue));
    }

    public string GetTitleNamedText() {
        return m_titleNamedText;
    }

    public string GetDescriptionNamedText() {
        return m_descriptionNamedText;
    }
}
