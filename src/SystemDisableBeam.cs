/*
 * Each frame this decides whether to run a disable beam against one system on the ship returned by
 * the ship spawner. Every gate must pass: range, a visible target, recharge elapsed, the enabled
 * flag, and no EMP. When they pass, it picks a system and turns a two-axis aim rig toward it. Once
 * aligned, it activates that system's beam and drives the beam display and an audio parameter from
 * the system's progress. When the system allows, it finalises the destruction, counts a use and
 * may start fleeing. Every release path posts m_endEvent, deactivates the system's beam, clears
 * m_currentlyDisabledSystem and hides the display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;

public class SystemDisableBeam : MonoBehaviour
{
	/// <summary>
	/// Raised only when a locked system is released because a different system was chosen, not when
	/// the lock is lost through range, alignment or disabling.
	/// </summary>
	public event Action OnTargetChange;
	
	[SerializeField]
	private float m_aimRotateSpeed = 180f;
	[SerializeField]
	private float m_maxRange;
	[SerializeField]
	private float m_rechargeTime = 8f;
	[SerializeField]
	private SimpleBeamDisplay m_simpleBeamDisplay;
	[SerializeField]
	private TargetFinderBase m_targetFinder;
	[SerializeField]
	private TargetIdentifier m_targetSelf;
	[SerializeField]
	private WingroveAudioVoice m_voice;
	[SerializeField]
	[AudioEventName]
	private string m_startEvent;
	[SerializeField]
	[AudioEventName]
	private string m_endEvent;
	[SerializeField]
	private Transform m_aimRotation;
	[SerializeField]
	private Transform m_aimRotationY;
	[SerializeField]
	private Transform m_beamStartPosition;
	[SerializeField]
	private int m_maxUses = 1;
	[SerializeField]
	private bool m_doFleeAfterUses;
	[SerializeField]
	private NonPlayerShipStandardAIPlaylist m_toFlee;
	
	/// <summary>
	/// Non-null only after the aim passed the 0.95 alignment threshold; null while aiming or idle.
	/// </summary>
	private BeamDisableableSystem m_currentlyDisabledSystem;
	/// <summary>
	/// Counts down every Update and starts at zero, so the first frame already qualifies. It is
	/// reset to m_rechargeTime only when switching away from a locked system.
	/// </summary>
	private float m_recharge;
	private bool m_enabled;
	/// <summary>
	/// Incremented once per FinaliseDestroy and compared with m_maxUses to trigger fleeing.
	/// </summary>
	private int m_currentUses;

	public void SetEnabled(bool isEnabled) {
		m_enabled = isEnabled;
	}

	/// <summary>
	/// Keeps the current system while it can still be disabled. Otherwise it scans every
	/// disableable system, tracking the nearest and collecting those within 100 units. With two or
	/// more close systems, there is a 50% chance of returning a random close one instead of the
	/// nearest. Returns null when none can be disabled. Because nothing is locked until aim
	/// succeeds, the choice is made again on every call while aiming.
	/// </summary>
	private BeamDisableableSystem FindBestSystemToDisable() {
		if (m_currentlyDisabledSystem == null || !m_currentlyDisabledSystem.CanDisable()) {
			ShipSystems shipSystems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
			BeamDisableableSystem[] bds = shipSystems.GetAllBeamDisableSystems();

			BeamDisableableSystem bestSystem = null;
			float bestDist = float.MaxValue;

			List<BeamDisableableSystem> bestAlt = new List<BeamDisableableSystem>();

			foreach (BeamDisableableSystem bdSystem in bds) {
				if (bdSystem.CanDisable()) {
					float dist = (bdSystem.GetBeamPositionTarget().position - transform.position).magnitude;
					if (dist < 100f) {
						bestAlt.Add(bdSystem);
					}
					if (dist < bestDist) {
						bestSystem = bdSystem;
						bestDist = dist;
					}
				}
			}

			if (bestAlt.Count >= 2 && UnityEngine.Random.Range(0f, 1f) > 0.5f) {
				return bestAlt[UnityEngine.Random.Range(0, bestAlt.Count)];
			}
			return bestSystem;
		} else {
			return m_currentlyDisabledSystem;
		}
	}

	/// <summary>
	/// Turns the yaw transform toward the target's horizontal direction and the pitch transform
	/// toward its elevation. Each turns by at most m_aimRotateSpeed degrees per second, so 180
	/// gives 3 degrees per frame at 60 fps. The returned dot measures only yaw alignment after the
	/// turn, so pitch never gates the lock; 0.95 is about 18 degrees off.
	/// </summary>
	private float AimTowards(BeamDisableableSystem bds) {
		Vector3 delta = bds.GetBeamPositionTarget().position - m_aimRotation.position;
		Vector3 localDelta = m_aimRotation.parent.worldToLocalMatrix.MultiplyVector(delta);
		Vector3 horizontalLocalDelta = new Vector3(
			localDelta.x, 0f, localDelta.z);
		// Elevation expressed as (0, height, horizontal distance), so LookRotation on it gives a
		// pure pitch for the child transform.
		Vector3 verticalLocalDelta = new Vector3(
			0f, localDelta.y, horizontalLocalDelta.magnitude);

		Quaternion endingRot = Quaternion.LookRotation(horizontalLocalDelta);
		var nextRot = Quaternion.RotateTowards(
				m_aimRotation.localRotation,
				endingRot,
				m_aimRotateSpeed * Time.deltaTime);
		m_aimRotation.localRotation = nextRot;

		Vector3 rotatedForward = m_aimRotation.parent.worldToLocalMatrix.MultiplyVector(m_aimRotation.forward);

		float dotValue = Vector3.Dot(rotatedForward, horizontalLocalDelta.normalized);

		Quaternion endingRotY = Quaternion.LookRotation(verticalLocalDelta);
		var nextRotY = Quaternion.RotateTowards(
			m_aimRotationY.localRotation,
			endingRotY,
			m_aimRotateSpeed * Time.deltaTime);
		m_aimRotationY.localRotation = nextRotY;

		return dotValue;
	}
	
	private void Update() {
		ShipSystems shipSys = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
		TargetIdentifier bestTarget = m_targetFinder.GetBestTarget();
		// Range is measured to the ship systems' transform, not to the chosen system.
		Vector3 delta = shipSys.transform.position - transform.position;
		m_recharge -= Time.deltaTime;
		bool goodFromDistAndTarget = delta.magnitude < m_maxRange
			&& bestTarget != null
			&& !bestTarget.IsStealthed()
			&& m_recharge < 0f
			&& m_enabled
			&& !m_targetSelf.IsDisabledFromEMP();
		if (goodFromDistAndTarget) {
			BeamDisableableSystem newSystem = FindBestSystemToDisable();
			// With nothing locked, any non-null choice differs from null, so this branch also
			// handles aiming at a fresh target.
			if (newSystem != m_currentlyDisabledSystem) {
				// we switched!
				if (m_currentlyDisabledSystem != null) {
					// reset the old guy
					// undo the old settings
					WingroveRoot.Instance.PostEventGO(m_endEvent, m_voice.GetAudioVoiceTarget());
					m_currentlyDisabledSystem.SetDisableBeamActive(false);
					m_currentlyDisabledSystem = null;
					// do the off lock...
					m_recharge = m_rechargeTime;
					if (OnTargetChange != null) {
						OnTargetChange();
					}
					
					m_simpleBeamDisplay.Hide();
				} else {
					// use the new guy
					if (newSystem != null) {
						float dotRes = AimTowards(newSystem);

						// do the off lock...
						if (dotRes > 0.95f) {
							m_currentlyDisabledSystem = newSystem;
							WingroveRoot.Instance.PostEventGO(m_startEvent, m_voice.GetAudioVoiceTarget());
							m_currentlyDisabledSystem.SetDisableBeamActive(true);
							float progress = m_currentlyDisabledSystem.GetCurrentT();
							// The third argument runs from 0.1 at progress 0 to about 0.91 at
							// progress 1; progress 0.5 gives 0.1 + 0.4 + 0.1·sin(1.5) ≈ 0.60.
							m_simpleBeamDisplay.SetUp(m_beamStartPosition.position, m_currentlyDisabledSystem.GetBeamPositionTarget().position,
								0.1f + progress * 0.8f + (0.1f * Mathf.Sin(progress*3f)));
							WingroveRoot.Instance.SetParameterForGameObject(AudioNames.GameSFXAudioEvents.VoiceParameters.CacheVal_BeamProgress(),
							                                                m_voice.GetAudioVoiceTarget(), progress);
						}
					} else {
						m_simpleBeamDisplay.Hide();
					}
				}
			} else {
				if (m_currentlyDisabledSystem != null) {
					// keep going...
					float dotRes = AimTowards(m_currentlyDisabledSystem);
					if (dotRes > 0.95f) {
						float progress = m_currentlyDisabledSystem.GetCurrentT();
						m_simpleBeamDisplay.SetUp(m_beamStartPosition.position, m_currentlyDisabledSystem.GetBeamPositionTarget().position,
							0.1f + progress * 0.8f + (0.1f * Mathf.Sin(progress*3f)));
						WingroveRoot.Instance.SetParameterForGameObject(AudioNames.GameSFXAudioEvents.VoiceParameters.CacheVal_BeamProgress(),
						                                                m_voice.GetAudioVoiceTarget(), progress);

						// Uses are only counted on frames where the beam is aligned.
						if (m_currentlyDisabledSystem.CanFinaliseDestroy()) {
							m_currentlyDisabledSystem.FinaliseDestroy();
							m_currentUses++;

							// After the count reaches m_maxUses, every further finalise calls Flee
							// again.
							if (m_doFleeAfterUses && m_currentUses >= m_maxUses) {
								m_toFlee.Flee();
							}
						}
					} else {
						// Losing alignment drops the lock without starting the recharge, so
						// re-aiming can begin next frame.
						WingroveRoot.Instance.PostEventGO(m_endEvent, m_voice.GetAudioVoiceTarget());
						m_currentlyDisabledSystem.SetDisableBeamActive(false);
						m_currentlyDisabledSystem = null;
						
						m_simpleBeamDisplay.Hide();
					}
				}
			}
		} else {
			// Any failed gate releases the lock immediately.
			if (m_currentlyDisabledSystem != null) {
				WingroveRoot.Instance.PostEventGO(m_endEvent, m_voice.GetAudioVoiceTarget());
				m_currentlyDisabledSystem.SetDisableBeamActive(false);
				m_currentlyDisabledSystem = null;
				
				m_simpleBeamDisplay.Hide();
			}
		}
	}

	/// <summary>
	/// Same release as in Update, so the system does not keep an active beam after this component
	/// is disabled.
	/// </summary>
	private void OnDisable() {
		if (m_currentlyDisabledSystem != null) {
			WingroveRoot.Instance.PostEventGO(m_endEvent, m_voice.GetAudioVoiceTarget());
			m_currentlyDisabledSystem.SetDisableBeamActive(false);
			m_currentlyDisabledSystem = null;
			
			m_simpleBeamDisplay.Hide();
		}
	}
}
