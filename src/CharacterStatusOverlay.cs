using GarvoFen;
using UnityEngine;

/// <summary>
/// Floating status display over a character: a health bar while up and hurt, the oxygen-resist bar
/// while short of oxygen, and the incapacitated display with the time left to revive.
/// </summary>
public class CharacterStatusOverlay : MonoBehaviour
{
	[SerializeField]
	private GameObject m_healthHierarchy;

	[SerializeField]
	private IProgressBar m_healthBar;

	[SerializeField]
	private GameObject m_oxygenHierarchy;

	[SerializeField]
	private IProgressBar m_oxygenBar;

	[SerializeField]
	private GameObject m_incapacitatedHierarchy;

	[SerializeField]
	private IProgressBar m_incapacitatedTimerBar;

	private CharacterAvatar m_characterAvatar;

	private float m_incapacitatedTimeAtStart;

	public void SetUp(CharacterAvatar characterAvatar)
	{
		m_characterAvatar = characterAvatar;
	}

	private static void SetShown(GameObject hierarchy, bool shown)
	{
		if (hierarchy.activeSelf != shown)
		{
			hierarchy.SetActive(shown);
		}
	}

	private void Update()
	{
		if (m_characterAvatar == null)
		{
			return;
		}
		CharacterHealthState health = m_characterAvatar.GetHealthState();
		CharacterHealthState.CharacterState state = health.GetCurrentState();
		bool normal = state == CharacterHealthState.CharacterState.Normal;
		bool incapacitated = state == CharacterHealthState.CharacterState.Incapacitated;

		float healthNormalised = health.GetMaxHealth() > 0f ? health.GetCurrentHealthTotal() / health.GetMaxHealth() : 0f;
		SetShown(m_healthHierarchy, normal && healthNormalised < 1f);
		m_healthBar.SetValue(Mathf.Clamp01(healthNormalised));

		SetShown(m_oxygenHierarchy, health.ShouldShowOyxgenDamage());
		m_oxygenBar.SetValue(health.GetOyxgenResistTimerNormalised());

		// The full incapacitated time is taken from the first frame down, so the bar runs from 1
		// to 0.
		if (incapacitated)
		{
			if (!m_incapacitatedHierarchy.activeSelf)
			{
				m_incapacitatedTimeAtStart = health.GetTimeUntilDead();
			}
			SetShown(m_incapacitatedHierarchy, true);
			m_incapacitatedTimerBar.SetValue(m_incapacitatedTimeAtStart > 0f ? Mathf.Clamp01(health.GetTimeUntilDead() / m_incapacitatedTimeAtStart) : 0f);
		}
		else
		{
			SetShown(m_incapacitatedHierarchy, false);
		}
	}
}
