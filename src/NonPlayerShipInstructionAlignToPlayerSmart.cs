/*
 * Aligns an attacking ship to a player slot chosen by which weapon stations on the player's ship
 * are unoccupied. Turrets are armed after half a second in position, and flip or long-rotate trick
 * animations are forced in certain slots. Run books the slot on its first call, tracks the
 * player's distance so IsBlockingTricks can suppress other tricks nearby, and finishes on lost
 * alignment, stealth, a time limit or a shot count. All cleanup paths return the booking and
 * disarm the turrets.
 */
using UnityEngine;
using System.Collections.Generic;

public class NonPlayerShipInstructionAlignToPlayerSmart : NonPlayerShipInstructionBase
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
	private float m_getNearDistance = 125f;

	[SerializeField]
	private bool m_doFlipTrickOnAboveAlign;

	[SerializeField]
	private bool m_doLongRotateAnimationOnInfrontBehind;

	[SerializeField]
	private ChampionPlayTrickAnimation m_trickAnimController;

	[SerializeField]
	private AnimationClip[] m_flipTrickAnimation;

	[SerializeField]
	private AnimationClip[] m_longRotateTrickAnimation;

	private float m_timeClose;

	private float m_timeCloseTotal;

	private int m_numTimesFired;

	private bool m_hadAlign;

	private float m_alignLostFor;

	/// <summary>
	/// Distance to the player from the latest Run. DoBegin sets it to 0, so IsBlockingTricks treats
	/// the ship as near until Run updates it.
	/// </summary>
	private float m_lastDistance;

	private ShipAlignmentSlotBooking.ShipAlignment m_currentBooking;

	private void Start()
	{
		if (m_weaponToFire != null)
		{
			m_weaponToFire.OnFireWeapon += OnWeaponFired;
		}
	}

	private void OnWeaponFired()
	{
		m_numTimesFired++;
	}

	public override bool IsBlockingTricks()
	{
		// Other tricks are blocked within 300 units when the booked slot's type matches an enabled
		// trick. Above and Below both block, though only Above triggers the flip in Run.
		if (m_lastDistance < 300f)
		{
			if (m_doFlipTrickOnAboveAlign && m_currentBooking != null && (m_currentBooking.m_alignmentType == ShipAlignmentSlotBooking.ShipAlignmentHintType.Above || m_currentBooking.m_alignmentType == ShipAlignmentSlotBooking.ShipAlignmentHintType.Below))
			{
				return true;
			}
			if (m_doLongRotateAnimationOnInfrontBehind && m_currentBooking != null && (m_currentBooking.m_alignmentType == ShipAlignmentSlotBooking.ShipAlignmentHintType.InFront || m_currentBooking.m_alignmentType == ShipAlignmentSlotBooking.ShipAlignmentHintType.Behind))
			{
				return true;
			}
		}
		return false;
	}

	public override bool CanCancel()
	{
		return true;
	}

	public override void DoBegin()
	{
		m_timeClose = 0f;
		m_timeCloseTotal = 0f;
		m_numTimesFired = 0;
		m_hadAlign = false;
		m_alignLostFor = 0f;
		m_lastDistance = 0f;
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

	public override void DoCancel()
	{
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
			// Builds a preference list from free stations. A free front station adds InFront and
			// Below, and a free rear station adds Behind and Above. If only the left station is
			// free and flips are on, the list is Left, Above, Below.
			List<ShipAlignmentSlotBooking.ShipAlignmentHintType> freeStationSlots = new List<ShipAlignmentSlotBooking.ShipAlignmentHintType>();
			if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations()
				.GetFrontWeaponStation()
				.GetOccupiedBy() == null)
			{
				freeStationSlots.Add(ShipAlignmentSlotBooking.ShipAlignmentHintType.InFront);
				freeStationSlots.Add(ShipAlignmentSlotBooking.ShipAlignmentHintType.Below);
			}
			if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations()
				.GetLeftWeaponStation()
				.GetOccupiedBy() == null)
			{
				freeStationSlots.Add(ShipAlignmentSlotBooking.ShipAlignmentHintType.Left);
			}
			if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations()
				.GetRightWeaponStation()
				.GetOccupiedBy() == null)
			{
				freeStationSlots.Add(ShipAlignmentSlotBooking.ShipAlignmentHintType.Right);
			}
			if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations()
				.GetRearWeaponStation()
				.GetOccupiedBy() == null)
			{
				freeStationSlots.Add(ShipAlignmentSlotBooking.ShipAlignmentHintType.Behind);
				freeStationSlots.Add(ShipAlignmentSlotBooking.ShipAlignmentHintType.Above);
			}
			if (m_doFlipTrickOnAboveAlign)
			{
				// This can add Above or Below a second time if they are already in the list.
				freeStationSlots.Add(ShipAlignmentSlotBooking.ShipAlignmentHintType.Above);
				freeStationSlots.Add(ShipAlignmentSlotBooking.ShipAlignmentHintType.Below);
			}
			// With every station taken and flips off, the list is empty, so the configured
			// preferences are used. If the station-based list books nothing, they are tried as
			// well.
			if (freeStationSlots.Count == 0)
			{
				m_currentBooking = alignmentBooking.BookShipAlignment(m_alignmentTypePreferences, useAlignmentLimit: false);
			}
			else
			{
				m_currentBooking = alignmentBooking.BookShipAlignment(freeStationSlots, useAlignmentLimit: false);
				if (m_currentBooking == null)
				{
					m_currentBooking = alignmentBooking.BookShipAlignment(m_alignmentTypePreferences, useAlignmentLimit: false);
				}
			}
		}
		if (m_currentBooking == null)
		{
			return InstructionBaseRunResult.IsFinished;
		}
		TargetIdentifier playerShip = JalreFen.Singleton<TargetManager>.Instance.GetPlayerShip();
		Vector3 toPlayer = playerShip.GetPosition() - base.transform.position;
		m_lastDistance = toPlayer.magnitude;
		Vector3 slotOffset = m_currentBooking.m_offset;
		if (m_overrideDistance)
		{
			slotOffset = slotOffset.normalized * m_distance;
		}
		Vector3 playerPosition = playerShip.GetPosition();
		Vector3 slotPosition = playerPosition + playerShip.transform.localToWorldMatrix.MultiplyVector(slotOffset);
		m_ship.GetMovementBehaviour().DoAlign(slotPosition, playerShip.GetVelocity(), 15f, 0f, m_getNearDistance, playerShip.transform.forward, playerShip, pushToPlayerAtTheEnd: false, 1f + m_timeClose);
		Vector3 toSlot = slotPosition - base.transform.position;
		bool isInPosition = false;
		// This variant uses a 10-unit radius and the same 0.5 s dwell as the other attacking
		// variant before arming.
		if (toSlot.magnitude < 10f)
		{
			m_hadAlign = true;
			m_timeClose += Time.deltaTime;
			m_timeCloseTotal += Time.deltaTime;
			if (m_timeClose > 0.5f)
			{
				isInPosition = true;
				ShipStandaloneTurret[] turretsToToggle = m_turretsToToggle;
				for (int i = 0; i < turretsToToggle.Length; i++)
				{
					turretsToToggle[i].SetAttackEnabled(enabled: true);
				}
				m_ship.SetDifficultyModifier(0.75f);
				if (m_doFlipTrickOnAboveAlign && m_currentBooking.m_alignmentType == ShipAlignmentSlotBooking.ShipAlignmentHintType.Above && m_trickAnimController.CanPlayTrick())
				{
					// Random.Range with int arguments excludes the upper bound, so any clip in the
					// array can be chosen.
					m_trickAnimController.ForceTrick(m_flipTrickAnimation[Random.Range(0, m_flipTrickAnimation.Length)]);
				}
				if (m_doLongRotateAnimationOnInfrontBehind && (m_currentBooking.m_alignmentType == ShipAlignmentSlotBooking.ShipAlignmentHintType.InFront || m_currentBooking.m_alignmentType == ShipAlignmentSlotBooking.ShipAlignmentHintType.Behind) && m_trickAnimController.CanPlayTrick())
				{
					m_trickAnimController.ForceTrick(m_longRotateTrickAnimation[Random.Range(0, m_longRotateTrickAnimation.Length)]);
				}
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
			if (m_hadAlign)
			{
				m_alignLostFor += Time.deltaTime;
				// A return here skips the modifier reset below; DoFinish then resets it to 0.
				if (m_alignLostFor > 10f)
				{
					return InstructionBaseRunResult.IsFinished;
				}
			}
			m_ship.SetDifficultyModifier(0f);
		}
		if (playerShip.IsStealthed())
		{
			return InstructionBaseRunResult.IsFinished;
		}
		if (!m_alignUntilWeaponFired)
		{
			if (m_timeCloseTotal > m_maxTimeToBeNear)
			{
				return InstructionBaseRunResult.IsFinished;
			}
		}
		else
		{
			// This weapon fires only while in position, and its OnFireWeapon event advances the
			// shot count checked next.
			m_weaponToFire.SetIsFiring(isInPosition, null);
			if (m_numTimesFired >= m_numTimesToFire)
			{
				return InstructionBaseRunResult.IsFinished;
			}
		}
		return InstructionBaseRunResult.IsStillRunning;
	}
}
