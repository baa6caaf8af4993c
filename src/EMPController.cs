/*
 * Runs a timed EMP pulse as a coroutine. ActivateEMP starts it unless one is already running.
 * During a cancellable countdown every ship room shows an alert; the alerts are then cleared.
 * Unless cancelled, the reactor is set to knock out and targets on both teams are disabled for
 * m_timeAffected seconds, then restored; every registered mine is disabled at the same moment.
 * Mines join and leave through RegisterMine and RemoveMine, and the m_running, m_canCancel and
 * m_hasCancelled flags are shared between the public calls and the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using Common;
using JalreFen;
using UnityEngine;
using WingroveAudio;

public class EMPController : MonoBehaviour
{
	[SerializeField]
	private float m_activationCountdown = 3f;

	[SerializeField]
	private float m_timeAffected = 15f;

	[SerializeField]
	private ShipSystems m_ship;

	[SerializeField]
	private GameObject m_customActivateObject;

	[SerializeField]
	private WingroveAudioVoice m_audioVoice;

	private List<ShipProjectileMine> m_activeMines = new List<ShipProjectileMine>();

	private bool m_running;

	private bool m_hasCancelled;

	private bool m_canCancel;

	/// <summary>
	/// Resets both cancel flags before starting, so an earlier cancel does not carry over; a call
	/// while the coroutine is running is ignored.
	/// </summary>
	public void ActivateEMP()
	{
		if (!m_running)
		{
			m_hasCancelled = false;
			m_canCancel = true;
			StartCoroutine(DoEMP());
		}
	}

	public void CancelEMP()
	{
		// Honoured only during the countdown: once the pulse fires, m_canCancel is false and stays
		// false until the next ActivateEMP.
		if (m_running && m_canCancel)
		{
			m_hasCancelled = true;
		}
	}

	public void RegisterMine(ShipProjectileMine mine)
	{
		m_activeMines.Add(mine);
	}

	public void RemoveMine(ShipProjectileMine mine)
	{
		m_activeMines.Remove(mine);
	}

	public bool CanCancel()
	{
		return m_canCancel;
	}

	private IEnumerator DoEMP()
	{
		m_running = true;
		ShipRoomArea[] allRooms = m_ship.GetShipRoomLookup().GetAllRooms();
		for (int i = 0; i < allRooms.Length; i++)
		{
			allRooms[i].SetAlert();
		}
		float countdown = m_activationCountdown;
		// A cancel is noticed on the next frame the loop runs; uncancelled, the default 3 second
		// countdown lasts about 180 frames at 60 fps.
		while (countdown > 0f)
		{
			countdown -= Time.deltaTime;
			if (m_hasCancelled)
			{
				break;
			}
			yield return null;
		}
		// Alerts are removed on both paths, whether the countdown ran out or was cancelled.
		ShipRoomArea[] roomsToClear = m_ship.GetShipRoomLookup().GetAllRooms();
		for (int i = 0; i < roomsToClear.Length; i++)
		{
			roomsToClear[i].RemoveAlert();
		}
		if (m_hasCancelled)
		{
			m_running = false;
			yield break;
		}
		m_canCancel = false;
		m_customActivateObject.CustomActivate(isActive: true);
		JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor()
			.SetShouldKnockOutAll(shouldKO: true);
		foreach (TargetIdentifier target in JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam))
		{
			target.SetDisabledFromEMP(isDisabled: true);
		}
		foreach (TargetIdentifier target in JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.PlayerTeam))
		{
			target.SetDisabledFromEMP(isDisabled: true);
		}
		// Each mine receives the EMP's own position and the player ship's current velocity.
		foreach (ShipProjectileMine mine in m_activeMines)
		{
			mine.DisableFromEMP(base.transform.position, JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController()
				.GetVelocity());
		}
		WingroveRoot.Instance.PostEventGO("ACTIVATE_EMP", m_audioVoice.GetAudioVoiceTarget());
		// Effects last m_timeAffected seconds, 15 by default, before the reactor and target
		// changes below are undone.
		yield return new WaitForSeconds(m_timeAffected);
		JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor()
			.SetShouldKnockOutAll(shouldKO: false);
		foreach (TargetIdentifier target in JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam))
		{
			target.SetDisabledFromEMP(isDisabled: false);
		}
		foreach (TargetIdentifier target in JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.PlayerTeam))
		{
			target.SetDisabledFromEMP(isDisabled: false);
		}
		m_customActivateObject.SetActive(value: false);
		m_running = false;
	}
}
