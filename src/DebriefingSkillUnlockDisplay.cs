/*
 * Fills one debriefing panel for an unlocked crew skill, using the role's medium icon and title
 * and the ability's title and description.
 */
using UnityEngine;

public class DebriefingSkillUnlockDisplay : MonoBehaviour
{
	[SerializeField]
	private tk2dBaseSprite m_skillIcon;

	[SerializeField]
	private TextSetter m_descriptionText;

	[SerializeField]
	private TextSetter m_abilityName;

	[SerializeField]
	private TextSetter m_roleName;

	/// <summary>
	/// Both arguments are read directly, so neither may be null.
	/// </summary>
	public void SetUp(CrewRoleTypeData crtd, CrewSkillAbilityBool csba)
	{
		m_skillIcon.SetSprite(crtd.GetMediumIcon());
		m_descriptionText.SetTextFromLanguageString(csba.GetDescriptionNamedText());
		m_abilityName.SetTextFromLanguageString(csba.GetTitleNamedText());
		m_roleName.SetTextFromLanguageString(crtd.GetNamedTextTitle());
	}
}
