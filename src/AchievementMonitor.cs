using System;
using JalreFen;
using UnityEngine;

/// <summary>
/// Awards the achievements that follow from user stats. Each entry names the game event it is
/// checked on, and its achievement is awarded once the stat has reached the target value.
/// </summary>
public class AchievementMonitor : Singleton<AchievementMonitor>
{
	public enum CheckType
	{
		OnDebriefStart,
		OnDebriefEnd
	}

	[Serializable]
	public class StatAchievement
	{
		[SerializeField]
		public CheckType m_checkType;

		[SerializeField]
		public string m_achievementIdentifier;

		[SerializeField]
		public string m_userStatIdentifier;

		[SerializeField]
		public int m_targetValue;
	}

	[SerializeField]
	private StatAchievement[] m_statAchievements = new StatAchievement[0];

	public void CheckAchievementsOnEvent(CheckType checkType)
	{
		AchievementSystem achievementSystem = Singleton<AchievementSystem>.Instance;
		foreach (StatAchievement statAchievement in m_statAchievements)
		{
			if (statAchievement.m_checkType != checkType)
			{
				continue;
			}
			AchievementSystem.Achievement achievement = achievementSystem.GetAchievement(statAchievement.m_achievementIdentifier);
			// A target equal to the stat counts as reached.
			if (!achievement.IsUnlocked() && achievementSystem.GetUserStat(statAchievement.m_userStatIdentifier).GetValue() >= statAchievement.m_targetValue)
			{
				achievementSystem.AwardAchievement(achievement);
			}
		}
	}
}
