/*
 * When the linked fighter hull is destroyed, credits any killing character with a speech line and
 * a kill stat, then adds to the campaign kill count and the FightersDestroyed user stat.
 */
using JalreFen;
using UnityEngine;

public class HandleFighterDeath : MonoBehaviour {
	[SerializeField] DamageableFighterShipHull m_fighterHull;

	void Start()
	{
		m_fighterHull.OnDestroy += HandleDestroy;
	}

	void HandleDestroy(DamageInformation di)
	{
		// The campaign and achievement counts below rise even when no character is recorded.
		if (di.GetFromCharacter() != null)
        {
			Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.FighterDestroyed, di.GetFromCharacter());

			di.GetFromCharacter().GetCrewMemberData().GetStats().GetEnemyShipsDestroyed().Increment();
		}

		Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetStats().GetEnemyShipsDestroyed().Increment();

		Singleton<AchievementSystem>.Instance.GetUserStat("FightersDestroyed").ModifyValue(1);
	}
}
