/*
 * Each frame, picks at most one alarm sound from the state of all listed rooms and posts stop and
 * start audio events only when that choice changes. A breach in any room takes priority over an
 * alert. With neither a breach nor an alert, the current alarm is stopped.
 */
using System;
using UnityEngine;
using WingroveAudio;

public class ShipAlarm : MonoBehaviour
{
	[Serializable]
	public class ShipAlarmType
	{
		[SerializeField]
		[AudioEventName]
		public string m_alarmStart;

		[SerializeField]
		[AudioEventName]
		public string m_alarmStop;
	}

	[SerializeField]
	private ShipRoomArea[] m_allRooms;

	[SerializeField]
	private ShipAlarmType m_warningAlarm;

	[SerializeField]
	private ShipAlarmType m_breachAlarm;

	[SerializeField]
	private ShipAlarmType m_subcriticalAlarm;

	[SerializeField]
	private ShipAlarmType m_criticalAlarm;

	[SerializeField]
	private WingroveAudio.WingroveAudioVoice m_audioVoice;

	private ShipAlarmType m_currentAlarm;

	private void Update()
	{
		ShipAlarmType alarm = null;
		bool anyAlert = false;
		bool anyBreached = false;
		ShipRoomArea[] allRooms = m_allRooms;
		foreach (ShipRoomArea room in allRooms)
		{
			if (room.GetAtmosphere().IsBreached())
			{
				anyBreached = true;
			}
			if (room.IsShowingAlert())
			{
				anyAlert = true;
			}
		}
		if (anyBreached)
		{
			alarm = m_breachAlarm;
		}
		else if (anyAlert)
		{
			alarm = m_warningAlarm;
		}
		// This is a reference comparison, so if the same alarm type stays selected nothing is
		// posted and the sound is not restarted every frame.
		if (alarm != m_currentAlarm)
		{
			if (m_currentAlarm != null)
			{
				WingroveRoot.Instance.PostEventGO(m_currentAlarm.m_alarmStop, m_audioVoice.GetAudioVoiceTarget());
			}
			m_currentAlarm = alarm;
			if (m_currentAlarm != null)
			{
				WingroveRoot.Instance.PostEventGO(m_currentAlarm.m_alarmStart, m_audioVoice.GetAudioVoiceTarget());
			}
		}
	}
}
