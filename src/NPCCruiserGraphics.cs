/*
 * Gives an NPC cruiser a random ship identity when it starts. It builds its own upgrade data with
 * default slots and NPC livery choices, then names the ship with localised text plus a random
 * number. It passes that data to the livery renderer and sets up each engine exhaust effect.
 */
using System;
using UnityEngine;

public class NPCCruiserGraphics : MonoBehaviour
{
	// Token: 0x0400D2C7 RID: 53959
	[SerializeField]
	private SetShipLiveryTexture m_livery;

	// Token: 0x0400D2C8 RID: 53960
	[SerializeField]
	private EffectEngineExhaustController[] m_engineEffects;

	// Token: 0x0400D2CB RID: 53963
	private ShipUpgradeData m_shipUpgradeData;

	// Token: 0x0600DBED RID: 56301 RVA: 0x00423E50 File Offset: 0x00422250
	private void Start()
	{
		this.m_shipUpgradeData = new ShipUpgradeData();
		this.m_shipUpgradeData.SetUpNewOrPatch();
		this.m_shipUpgradeData.SetNewLiverySettings(true);
		// Unity's integer Random.Range excludes its upper bound, so the name key suffix runs from
		// 0 to 9.
		string id = string.Format("npcship_default_name_{0}", UnityEngine.Random.Range(0, 10));
		string baseName = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(id).GetProcessed().GetString();
		string numeral;
		// The number runs from 1 to 12; for example, 7 becomes "VII" when the language allows
		// Roman numerals and "7" otherwise.
		if (!JalreFen.Singleton<LanguageCatalogue>.Instance.GetCurrentLanguageData().m_allowRomanNumerals)
		{
			int number = UnityEngine.Random.Range(1, 13);
			numeral = number.ToString();
		}
		else
		{
			numeral = Roman.To(UnityEngine.Random.Range(1, 13));
		}
		string shipNumber = numeral;
		// SetShipNameNew can append a further counter if the campaign save has used this exact
		// name before.
		this.m_shipUpgradeData.SetShipNameNew(string.Format("{0} {1}", baseName, shipNumber));
		this.m_livery.SetFromShipUpgrade(this.m_shipUpgradeData);
		EffectEngineExhaustController[] engineEffects = this.m_engineEffects;
		for (int i = 0; i < engineEffects.Length; i++)
		{
			engineEffects[i].SetUp(null);
		}
	}
}
