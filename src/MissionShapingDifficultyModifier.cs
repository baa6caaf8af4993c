/*
 * On each area entry, sets a balance influencer's difficulty from the difficulty setting's offset.
 * Once research passes 8000, that value is adjusted by mission risk, and a fading per-area offset
 * is added. The handler subscribes in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class MissionShapingDifficultyModifier : MonoBehaviour
{
	private void Awake()
	{
		JalreFen.Singleton<AreaManager>.Instance.OnEnterArea += this.UpdateValues;
	}

	private void OnDestroy()
	{
		JalreFen.Singleton<AreaManager>.Instance.OnEnterArea -= this.UpdateValues;
	}

	public void UpdateValues(AreaData ad)
	{
		float difficulty = JalreFen.Singleton<MissionManager>.Instance.GetCurrentDifficultySetting().m_shapingDifficultyModifierOffset;
		if (JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetResearch() > 8000)
		{
			// A risk of 2, or any unlisted value, leaves the base unchanged.
			switch (JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentMissionData().m_campaignMissionData.m_riskValue)
			{
			case 0:
				difficulty += 0.4f;
				break;
			case 1:
				difficulty += 0.3f;
				break;
			case 3:
			case 4:
				difficulty -= 0.1f;
				break;
			case 5:
				difficulty -= 0.15f;
				break;
			}
		}
		// The index is clamped to the last entry, so the final array value repeats. The target
		// area always gets a zero offset, and the index advances on every entry except the start
		// area. For example, a base of 0.5 plus 0.7 clamps to 1.
		float fadeOffset = this.m_offsetsDiminish[Mathf.Clamp(this.m_index, 0, this.m_offsetsDiminish.Length - 1)];
		if (JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().GetTargetArea() == ad)
		{
			fadeOffset = 0f;
		}
		if (ad != JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().GetStartArea())
		{
			this.m_index++;
		}
		this.m_influencer.SetDifficultyValue(Mathf.Clamp01(difficulty + fadeOffset));
	}

	[SerializeField]
	private BalanceReactionInfluencer m_influencer;

	[SerializeField]
	private float[] m_offsetsDiminish;

	private int m_index;
}
