/*
 * Flies an attacking ship to a booked slot around the player and arms its turrets once it holds
 * that slot. Run books a slot on its first call and recomputes the slot's world point each frame
 * from the player's pose. It finishes when no slot is free, alignment is lost too long, the player
 * is stealthed, the time or shot goal is met, or a target is found. The cancel, finish, disable
 * and destroy paths each hand the booking back to the shared booking system.
 */
using UnityEngine;
using System.Collections.Generic;

public class NonPlayerShipInstructionAlignToPlayer : NonPlayerShipInstructionBase
{
	[SerializeField]
	private NonPlayerShip m_ship;

	[SerializeField]
	private List<ShipAlignmentSlotBooking.ShipAlignmentHintType> m_alignmentTypePreferences;

	[SerializeField]
	private ShipStandaloneTurret[] m_turretsToToggle;

	[SerializeField]
	private bool m_overrideDistance;

	[SerializeField]
	private float m_distance;

	[SerializeField]
	private float m_maxTimeToBeNear = 10f;

	[SerializeField]
	private bool m_alignUntilWeaponFired;

	[SerializeField]
	private int m_numTimesToFire;

	[SerializeField]
	private ShipTurretWeapon m_weaponToFire;

	[SerializeField]
	private SystemDisableBeam m_disableBeam;

	[SerializeField]
	private float m_getNearDistance = 125f;

	[SerializeField]
	private float m_turnOnWeaponsDistance = 5f;

	[SerializeField]
	private bool m_finishIfHasTarget;

	[SerializeField]
	private TargetFinderBase m_targetFinder;

	[SerializeField]
	private bool m_useAlignmentLimit;

	private float m_timeClose;

	private float m_timeCloseTotal;

	private int m_numTimesFired;

	private bool m_hadAlign;

	private float m_alignLostFor;

	private ShipAlignmentSlotBooking.ShipAlignment m_currentBooking;

	/// <summary>
	/// Both events feed the same counter, so a disable-beam target change counts as a shot toward
	/// m_numTimesToFire.
	/// </summary>
	private void Start()
	{
		if (m_weaponToFire != null)
		{
			m_weaponToFire.OnFireWeapon += OnWeaponFired;
		}
		if (m_disableBeam != null)
		{
			m_disableBeam.OnTargetChange += OnWeaponFired;
		}
	}

	private void OnDestroy()
	{
		if (m_currentBooking != null)
		{
			JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking()
				.ReturnAlignment(m_currentBooking);
			m_currentBooking = null;
		}
	}

	private void OnDisable()
	{
		if (m_currentBooking != null)
		{
			JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking()
				.ReturnAlignment(m_currentBooking);
			m_currentBooking = null;
		}
	}

	private void OnWeaponFired()
	{
		m_numTimesFired++;
	}

	public override bool CanCancel()
	{
		return true;
	}

	/// <summary>
	/// The booking is not cleared here; one that survives from an earlier run is reused by Run.
	/// </summary>
	public override void DoBegin()
	{
		m_timeClose = 0f;
		m_timeCloseTotal = 0f;
		m_numTimesFired = 0;
		m_hadAlign = false;
		m_alignLostFor = 0f;
	}

	public override void DoCancel()
	{
		if (m_disableBeam != null)
		{
			m_disableBeam.SetEnabled(isEnabled: false);
		}
		if (m_weaponToFire != null)
		{
			m_weaponToFire.SetIsFiring(false, null);
		}
		if (m_currentBooking != null)
		{
			JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking()
				.ReturnAlignment(m_currentBooking);
			m_currentBooking = null;
		}
		ShipStandaloneTurret[] turretsToToggle = m_turretsToToggle;
		for (int i = 0; i < turretsToToggle.Length; i++)
		{
			turretsToToggle[i].SetAttackEnabled(enabled: false);
		}
		m_ship.SetDifficultyModifier(0f);
	}

	public override void DoFinish()
	{
		if (m_disableBeam != null)
		{
			m_disableBeam.SetEnabled(isEnabled: false);
		}
		if (m_weaponToFire != null)
		{
			m_weaponToFire.SetIsFiring(false, null);
		}
		if (m_currentBooking != null)
		{
			JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking()
				.ReturnAlignment(m_currentBooking);
			m_currentBooking = null;
		}
		ShipStandaloneTurret[] turretsToToggle = m_turretsToToggle;
		for (int i = 0; i < turretsToToggle.Length; i++)
		{
			turretsToToggle[i].SetAttackEnabled(enabled: false);
		}
		m_ship.SetDifficultyModifier(0f);
	}

	public override InstructionBaseRunResult Run()
	{
		ShipAlignmentSlotBooking alignmentBooking = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking();
		if (m_currentBooking == null)
		{
			m_currentBooking = alignmentBooking.BookShipAlignment(m_alignmentTypePreferences, m_useAlignmentLimit);
		}
		// BookShipAlignment can return null when no preferred slot is free, and the instruction
		// then ends at once.
		if (m_currentBooking == null)
		{
			return InstructionBaseRunResult.IsFinished;
		}
		TargetIdentifier playerShip = JalreFen.Singleton<TargetManager>.Instance.GetPlayerShip();
		Vector3 slotOffset = m_currentBooking.m_offset;
		if (m_overrideDistance)
		{
			// Keeps the slot's direction but replaces its length, e.g. an offset of (0,0,40) with
			// m_distance 20 becomes (0,0,20).
			slotOffset = slotOffset.normalized * m_distance;
		}
		Vector3 playerPosition = playerShip.GetPosition();
		// MultiplyVector rotates and scales the offset by the player's transform without
		// translating it, so the slot turns with the player.
		Vector3 slotPosition = playerPosition + playerShip.transform.localToWorldMatrix.MultiplyVector(slotOffset);
		m_ship.GetMovementBehaviour().DoAlign(slotPosition, playerShip.GetVelocity(), 15f, 0f, m_getNearDistance, playerShip.transform.forward, playerShip, pushToPlayerAtTheEnd: false, 1f + m_timeClose);
		Vector3 toSlot = slotPosition - base.transform.position;
		bool isInPosition = false;
		if (toSlot.magnitude < m_turnOnWeaponsDistance)
		{
			m_hadAlign = true;
			m_timeClose += Time.deltaTime;
			m_timeCloseTotal += Time.deltaTime;
			// The ship must stay within range for over half a second before turrets and the 0.75
			// difficulty modifier switch on. Leaving range resets that timer but not
			// m_timeCloseTotal.
			if (m_timeClose > 0.5f)
			{
				isInPosition = true;
				ShipStandaloneTurret[] turretsToToggle = m_turretsToToggle;
				for (int i = 0; i < turretsToToggle.Length; i++)
				{
					turretsToToggle[i].SetAttackEnabled(enabled: true);
				}
				m_ship.SetDifficultyModifier(0.75f);
			}
		}
		else
		{
			m_timeClose = 0f;
			ShipStandaloneTurret[] turretsToToggle = m_turretsToToggle;
			for (int i = 0; i < turretsToToggle.Length; i++)
			{
				turretsToToggle[i].SetAttackEnabled(enabled: false);
			}
			m_ship.SetDifficultyModifier(0f);
			if (m_hadAlign)
			{
				// This timer is never reset when the ship regains the slot, so losses add up.
				// Being out of range for 4 s and later for 7 s more ends the instruction.
				m_alignLostFor += Time.deltaTime;
				if (m_alignLostFor > 10f)
				{
					return InstructionBaseRunResult.IsFinished;
				}
			}
		}
		if (playerShip.IsStealthed())
		{
			return InstructionBaseRunResult.IsFinished;
		}
		// Two end modes: by default the total time near the slot is capped. With
		// m_alignUntilWeaponFired, the weapon and beam are active only while in position, and the
		// instruction ends once enough shots are counted. With m_numTimesToFire at 0 it ends on
		// the first frame that reaches this check.
		if (!m_alignUntilWeaponFired)
		{
			if (m_timeCloseTotal > m_maxTimeToBeNear)
			{
				return InstructionBaseRunResult.IsFinished;
			}
		}
		else
		{
			if (m_weaponToFire != null)
			{
				m_weaponToFire.SetIsFiring(isInPosition, null);
			}
			if (m_disableBeam != null)
			{
				m_disableBeam.SetEnabled(isInPosition);
			}
			if (m_numTimesFired >= m_numTimesToFire)
			{
				return InstructionBaseRunResult.IsFinished;
			}
		}
		if (m_finishIfHasTarget && m_targetFinder.GetBestTarget() != null)
		{
			return InstructionBaseRunResult.IsFinished;
		}
		return InstructionBaseRunResult.IsStillRunning;
	}
}
