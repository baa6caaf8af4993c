/*
 * Vents a configured set of rooms through a Ready, CountingDown, Purging, Ready cycle. PurgeRooms
 * checks CanPurge, which requires Ready, flight, and an available cargo bay dock alignment. It
 * then books that alignment, triggers crew speech, and starts the coroutine. The coroutine alerts
 * the rooms and counts down, pausing during hyperspace jumps and allowing cancellation. It then
 * opens doors between purged rooms, locks doors leading elsewhere, and opens the external doors.
 * After the drain time it reverses those door changes and returns the alignment.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;

public class ShipPurgeAtmosphereSystem : MonoBehaviour
{
	[System.Serializable]
	public class PurgeAtmosphereConfig
	{
		[SerializeField]
		private string m_purgeConfigName;

		[SerializeField]
		private List<ShipRoomArea> m_rooms;

		public List<ShipRoomArea> GetRooms()
		{
			return m_rooms;
		}
	}

	public enum PurgeState
	{
		Ready,
		CountingDown,
		Purging
	}

	[SerializeField]
	private float m_purgeCountdown;

	[SerializeField]
	private float m_purgeDrainTime;

	[SerializeField]
	[AudioEventName]
	private string m_audioStartEvent = "";

	[SerializeField]
	[AudioEventName]
	private string m_audioStopEvent = "";

	[SerializeField]
	private List<PurgeAtmosphereConfig> m_purgeConfigs;

	[SerializeField]
	private ShipRoomLightingConfiguration m_purgeLightingConfig;

	[SerializeField]
	private ShipAlignmentSlotBooking m_slotBooking;

	/// <summary>
	/// Polled only during the countdown. A cancel sent during draining is ignored and is cleared
	/// when the next purge starts.
	/// </summary>
	private bool m_cancelPurge;

	/// <summary>
	/// Seconds left in the countdown. Its final value can be just below zero.
	/// </summary>
	private float m_currentCountdown;

	private PurgeAtmosphereConfig m_currentPurgeConfig;

	/// <summary>
	/// Slot held from booking in PurgeRooms until the purge completes or is cancelled.
	/// </summary>
	private ShipAlignmentSlotBooking.ShipAlignment m_alignment;

	private PurgeState m_currentState;

	public List<PurgeAtmosphereConfig> GetPurgeConfigs()
	{
		return m_purgeConfigs;
	}

	public int GetCurrentPurgeConfigIndex()
	{
		if (m_currentPurgeConfig == null)
		{
			return -1;
		}
		// Also returns -1 if the current config is not in the list.
		return m_purgeConfigs.IndexOf(m_currentPurgeConfig);
	}

	public bool IsPurgingRoom(ShipRoomArea sra, bool orCountingDown = false)
	{
		// With orCountingDown set, rooms in a config still counting down also count as purging.
		if (m_currentState == PurgeState.Purging || (orCountingDown && m_currentState == PurgeState.CountingDown))
		{
			if (m_currentPurgeConfig != null)
			{
				return m_currentPurgeConfig.GetRooms().Contains(sra);
			}
			return false;
		}
		return false;
	}

	public bool CanPurge()
	{
		return m_currentState == PurgeState.Ready && JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController()
			.IsInFlight() && m_slotBooking.IsAlignmentAvailable(ShipAlignmentSlotBooking.ShipAlignmentHintType.CargoBayDock, false);
	}

	public void PurgeRooms(PurgeAtmosphereConfig purgeConfig)
	{
		// If the purge is not allowed, nothing is booked or started and the call does nothing.
		if (CanPurge())
		{
			m_alignment = m_slotBooking.BookShipAlignment(ShipAlignmentSlotBooking.ShipAlignmentHintType.CargoBayDock);
			bool crewInPurgedRoom = false;
			// Picks the speech variant by whether any crew member stands in any room of the
			// config. Both loops stop at the first match.
			foreach (CharacterAvatar crewMember in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
			{
				foreach (ShipRoomArea room in purgeConfig.GetRooms())
				{
					if (crewMember.GetMovementController().GetRoomArea() == room)
					{
						crewInPurgedRoom = true;
						break;
					}
				}
				if (crewInPurgedRoom)
				{
					break;
				}
			}
			if (crewInPurgedRoom)
			{
				JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.PurgeAtmosphereCrewInArea, null, null);
			}
			else
			{
				JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.PurgeAtmosphere, null, null);
			}
			StartCoroutine(Purge(purgeConfig));
		}
	}

	public PurgeState GetState()
	{
		return m_currentState;
	}

	public void CancelPurge()
	{
		m_cancelPurge = true;
	}

	public float GetPurgeActivateDelay()
	{
		return m_purgeCountdown;
	}

	public float GetPurgeCurrentCountdown()
	{
		return m_currentCountdown;
	}

	private IEnumerator Purge(PurgeAtmosphereConfig purgeConfig)
	{
		m_currentState = PurgeState.CountingDown;
		m_cancelPurge = false;
		m_currentPurgeConfig = purgeConfig;
		Dictionary<ShipRoomArea, ShipRoomLightingConfiguration> existingLightConfigs = new Dictionary<ShipRoomArea, ShipRoomLightingConfiguration>();
		foreach (ShipRoomArea room in purgeConfig.GetRooms())
		{
			existingLightConfigs.Add(room, room.GetLighting().GetCurrentLightingConfig());
			room.SetAlert();
		}
		m_currentCountdown = m_purgeCountdown;
		// Runs while the countdown is at or above zero, so a zero countdown still waits one frame.
		// Example: with a 3-second countdown at 60 fps, the loop runs about 181 frames.
		while (m_currentCountdown >= 0f)
		{
			// Cancel returns to Ready, clears the alerts and returns the alignment, without
			// touching any doors.
			if (m_cancelPurge)
			{
				m_currentState = PurgeState.Ready;
				foreach (ShipRoomArea room in purgeConfig.GetRooms())
				{
					room.RemoveAlert();
				}
				m_slotBooking.ReturnAlignment(m_alignment);
				yield break;
			}
			// Hyperspace jumps freeze the countdown, and cancellation is not checked until the
			// jump ends.
			while (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController()
				.GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Jumping)
			{
				yield return null;
			}
			yield return null;
			m_currentCountdown -= Time.deltaTime;
		}
		m_currentState = PurgeState.Purging;
		foreach (ShipRoomArea room in purgeConfig.GetRooms())
		{
			foreach (ShipRoomArea.ShipRoomConnection connectedRoom in room.GetConnectedRooms())
			{
				// Doors between two purged rooms get a counted open request, so they still honour
				// locks and other requesters. Doors to any other room are locked, which also
				// blocks navigation.
				bool leadsToPurgedRoom = purgeConfig.GetRooms().Contains(connectedRoom.GetConnectedToRoom());
				foreach (ShipOpenableDoor door in connectedRoom.GetAllDoors())
				{
					if (leadsToPurgedRoom)
					{
						door.RequestOpen();
					}
					else
					{
						door.SetLocked(locked: true);
					}
				}
			}
			foreach (ShipExternalDoor externalDoor in room.GetExternalDoors())
			{
				externalDoor.RequestOpen();
			}
			room.RemoveAlert();
		}
		// Fixed drain wait that cannot be cancelled. The doors stay in their purge state
		// throughout.
		for (float drainTime = m_purgeDrainTime; drainTime >= 0f; drainTime -= Time.deltaTime)
		{
			yield return null;
		}
		// Walks the same connections as the opening pass, so every RequestOpen gets a
		// RequestOpenFinished and every lock gets an unlock. External door requests are ended the
		// same way.
		foreach (ShipRoomArea room in purgeConfig.GetRooms())
		{
			foreach (ShipRoomArea.ShipRoomConnection connectedRoom in room.GetConnectedRooms())
			{
				bool leadsToPurgedRoom = purgeConfig.GetRooms().Contains(connectedRoom.GetConnectedToRoom());
				foreach (ShipOpenableDoor door in connectedRoom.GetAllDoors())
				{
					if (leadsToPurgedRoom)
					{
						door.RequestOpenFinished();
					}
					else
					{
						door.SetLocked(locked: false);
					}
				}
			}
			foreach (ShipExternalDoor externalDoor in room.GetExternalDoors())
			{
				externalDoor.EndOpenRequest();
			}
		}
		// The current config is cleared here, so IsPurgingRoom and the config index stop reporting
		// these rooms.
		m_currentPurgeConfig = null;
		m_currentState = PurgeState.Ready;
		m_slotBooking.ReturnAlignment(m_alignment);
	}
}
