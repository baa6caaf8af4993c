using System.Collections.Generic;
using JalreFen;

/// <summary>
/// Records achievement unlocks and keeps the user stats that feed them. There is no platform
/// service on this build: unlocks are held here for the session, and stats are kept in the system
/// save (SystemData's stats table), so they carry over between sessions.
/// </summary>
public class AchievementSystem : Singleton<AchievementSystem>
{
	public class Achievement
	{
		private string m_identifier;
		private bool m_isUnlocked;

		public Achievement(string identifier)
		{
			m_identifier = identifier;
		}

		public string GetIdentifier()
		{
			return m_identifier;
		}

		public bool IsUnlocked()
		{
			return m_isUnlocked;
		}

		public void Unlock()
		{
			m_isUnlocked = true;
		}
	}

	/// <summary>
	/// Reads and writes the system save on every call, so a reloaded or replaced save is picked up
	/// straight away. A stat never written reads as 0.
	/// </summary>
	public class UserStat
	{
		private string m_identifier;

		public UserStat(string identifier)
		{
			m_identifier = identifier;
		}

		public string GetIdentifier()
		{
			return m_identifier;
		}

		public int GetValue()
		{
			return Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetStatFor(m_identifier);
		}

		public void SetValue(int value)
		{
			Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().SetStatFor(m_identifier, value);
		}

		public void ModifyValue(int amount)
		{
			SetValue(GetValue() + amount);
		}

		/// <summary>
		/// Only ever raises the stat; a lower value leaves it as it is.
		/// </summary>
		public void SetValueHighest(int value)
		{
			if (value > GetValue())
			{
				SetValue(value);
			}
		}
	}

	private Dictionary<string, Achievement> m_achievements = new Dictionary<string, Achievement>();
	private Dictionary<string, UserStat> m_userStats = new Dictionary<string, UserStat>();

	/// <summary>
	/// Achievements are made on first request, so the same identifier always gives the same object.
	/// </summary>
	public Achievement GetAchievement(string identifier)
	{
		Achievement achievement;
		if (!m_achievements.TryGetValue(identifier, out achievement))
		{
			achievement = new Achievement(identifier);
			m_achievements[identifier] = achievement;
		}
		return achievement;
	}

	/// <summary>
	/// Awarding an achievement already unlocked changes nothing.
	/// </summary>
	public void AwardAchievement(Achievement achievement)
	{
		achievement.Unlock();
	}

	public UserStat GetUserStat(string identifier)
	{
		UserStat stat;
		if (!m_userStats.TryGetValue(identifier, out stat))
		{
			stat = new UserStat(identifier);
			m_userStats[identifier] = stat;
		}
		return stat;
	}
}
