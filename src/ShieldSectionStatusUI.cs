/*
 * Each frame shows one shield section's state. The shield sprite is coloured from shield health,
 * and the hull sprite from the hull sections with the same display group index. The component also
 * drives the recharge animation and writes a percentage or blank label.
 */
using System.Collections.Generic;
using static ProcessedLanguageData;
using static ProcessedLanguageDataHelpers;
using UnityEngine;

public class ShieldSectionStatusUI : MonoBehaviour
{
	[SerializeField]
	private int m_shieldSectionIndex;

	[SerializeField]
	private ShieldSectionRechargeAnimController m_animControl;

	[SerializeField]
	private tk2dBaseSprite m_sectionSprite;

	[SerializeField]
	private tk2dBaseSprite m_hullSectionSprite;

	[SerializeField]
	private ShieldSectionStatusColours m_colourSettings;

	[SerializeField]
	private TextSetter m_shieldValueText;

	private ProcessedLanguageInt m_percentValue = new ProcessedLanguageInt();

	private List<DamageableShipHullSection> m_hullSections;

	private void Update()
	{
		ShipShieldDamageable shieldSection = ContextControl.Instance.GetShipSpawner().GetShipSystems().GetShieldSection(this.m_shieldSectionIndex);
		// The matching hull sections are collected once, on the first Update, and that list is
		// reused afterwards.
		if (this.m_hullSections == null)
		{
			this.m_hullSections = new List<DamageableShipHullSection>();
			foreach (DamageableShipHullSection hullSection in ContextControl.Instance.GetShipSpawner().GetShipSystems().GetAllHullSections())
			{
				if (hullSection.GetUIDisplayGroupIndex() == this.m_shieldSectionIndex)
				{
					this.m_hullSections.Add(hullSection);
				}
			}
		}
		bool isRecharging = false;
		float currentRechargeSpeed = shieldSection.GetCurrentRechargeSpeed(out isRecharging);
		float normalisedHealth = shieldSection.GetNormalisedHealth();
		// The animation runs only while the section is recharging and below full health.
		this.m_animControl.SetPlaying(isRecharging && normalisedHealth != 1f, currentRechargeSpeed);
		float hullHealth = 0f;
		float weakestHullHealth = 1f;
		foreach (DamageableShipHullSection hullSection in this.m_hullSections)
		{
			float healthNormalised = hullSection.GetHealthNormalised();
			hullHealth += healthNormalised;
			weakestHullHealth = Mathf.Min(weakestHullHealth, healthNormalised);
		}
		// Hull health is the mean blended equally with the weakest section. For sections at 1.0
		// and 0.4, the mean is 0.7 and the result is (0.7 + 0.4) / 2 = 0.55.
		hullHealth /= (float)this.m_hullSections.Count;
		hullHealth = (hullHealth + weakestHullHealth) / 2f;
		Color shieldColour = this.m_colourSettings.GetColorGradientForShield().Evaluate(Mathf.Clamp01(normalisedHealth));
		this.m_sectionSprite.color = shieldColour;
		Color hullColour = this.m_colourSettings.GetColorGradientForHull().Evaluate(Mathf.Clamp01(hullHealth));
		this.m_hullSectionSprite.color = hullColour;
		// In overdrive with some shield left, the label is blank and coloured from the top of the
		// text gradient.
		if (shieldSection.IsOverdriveActive() && normalisedHealth > 0f)
		{
			this.m_shieldValueText.SetText(ProcessedString.Empty);
			this.m_shieldValueText.SetColor(this.m_colourSettings.GetColorGradientForShieldText().Evaluate(Mathf.Clamp01(1f)));
		}
		else
		{
			// Health is clamped and rounded to a whole percentage. For example, 0.456 shows 46.
			this.m_percentValue.SetValue(Mathf.RoundToInt(Mathf.Clamp01(normalisedHealth) * 100f));
			this.m_shieldValueText.SetText(this.m_percentValue.GetProcessed());
			this.m_shieldValueText.SetColor(this.m_colourSettings.GetColorGradientForShieldText().Evaluate(Mathf.Clamp01(normalisedHealth)));
		}
	}
}
