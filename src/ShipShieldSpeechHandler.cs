/*
 * Turns shield health changes into crew speech. Each frame, Update compares every shield's
 * normalised health with last frame's and queues three kinds of crossing into delayed groups: back
 * to full, down to half or below, and down to zero. A worse crossing cancels milder pending ones.
 * When a group's delay ends and its minimum gap since the last announcement has passed, one
 * affected shield speaks its own line, or a group or all-shields trigger plays instead.
 */
using System;
using System.Collections.Generic;
using JalreFen;
using UnityEngine;

public class ShipShieldSpeechHandler : MonoBehaviour
{
	/// <summary>
	/// Last-frame health starts at full for each shield, so a shield already damaged at start is
	/// announced on the first frame. The timers start high so the first announcements are not held
	/// back by the minimum gaps.
	/// </summary>
	private void Start()
	{
		for (int i = 0; i < this.m_speech.Length; i++)
		{
			this.m_healthLastFrame.Add(1f);
		}
		this.m_timeSinceShieldsLowAnnounce = 1000f;
		this.m_timeSinceShieldsOutAnnounce = 1000f;
		this.m_timeSinceShieldsRechargeAnnounce = 1000f;
	}

	private void Update()
	{
		for (int i = 0; i < this.m_speech.Length; i++)
		{
			ShipShieldSpeechHandler.ShieldSpeech shieldSpeech = this.m_speech[i];
			// Recharge needs health to reach exactly 1 and out exactly 0, while low fires on going
			// from above 0.5 to 0.5 or less, such as 0.6 to 0.5.
			if (this.m_healthLastFrame[i] < 1f && shieldSpeech.GetHealth() == 1f)
			{
				this.m_shieldQueueGroupRecharged.Queue(shieldSpeech, this.m_announcementDelay);
			}
			if (this.m_healthLastFrame[i] > 0.5f && shieldSpeech.GetHealth() <= 0.5f)
			{
				this.m_shieldQueueGroupLow.Queue(shieldSpeech, this.m_announcementDelay);
				this.m_shieldQueueGroupRecharged.Cancel();
			}
			if (this.m_healthLastFrame[i] > 0f && shieldSpeech.GetHealth() == 0f)
			{
				this.m_shieldQueueGroupOut.Queue(shieldSpeech, this.m_announcementDelay);
				this.m_shieldQueueGroupRecharged.Cancel();
				this.m_shieldQueueGroupLow.Cancel();
			}
			this.m_healthLastFrame[i] = this.m_speech[i].GetHealth();
		}
		this.m_timeSinceShieldsLowAnnounce += Time.deltaTime;
		this.m_timeSinceShieldsOutAnnounce += Time.deltaTime;
		this.m_timeSinceShieldsRechargeAnnounce += Time.deltaTime;
		// Because of the short-circuit, UpdateShouldFire is not called until the minimum gap has
		// passed, so a group's delay only starts counting down after that.
		if (this.m_timeSinceShieldsOutAnnounce > this.m_minTimeSinceShieldsOutAnnounce && this.m_shieldQueueGroupOut.UpdateShouldFire())
		{
			int outCount = 0;
			foreach (ShipShieldSpeechHandler.ShieldSpeech speech in this.m_speech)
			{
				if (speech.GetHealth() == 0f)
				{
					outCount++;
				}
			}
			// A lone affected shield speaks for itself only if no other shield is also at zero.
			// Exactly four shields at zero plays the all-out trigger, and any other mix plays the
			// generic one.
			if (this.m_shieldQueueGroupOut.m_affectedShields.Count == 1 && outCount <= 1)
			{
				ShipShieldSpeechHandler.ShieldSpeech affectedShield = this.m_shieldQueueGroupOut.m_affectedShields[0];
				affectedShield.DoOutSpeech();
			}
			else if (outCount == 4)
			{
				Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(this.m_speechTriggerAllHealth0, null, null);
			}
			else
			{
				Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(this.m_speechTriggerHealth0, null, null);
			}
			this.m_timeSinceShieldsOutAnnounce = 0f;
		}
		if (this.m_timeSinceShieldsLowAnnounce > this.m_minTimeSinceShieldsLowAnnounce && this.m_shieldQueueGroupLow.UpdateShouldFire())
		{
			if (this.m_shieldQueueGroupLow.m_affectedShields.Count == 1)
			{
				ShipShieldSpeechHandler.ShieldSpeech affectedShield = this.m_shieldQueueGroupLow.m_affectedShields[0];
				affectedShield.DoLowSpeech();
			}
			else
			{
				Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(this.m_speechTriggerHealth33, null, null);
			}
			this.m_timeSinceShieldsLowAnnounce = 0f;
		}
		if (this.m_timeSinceShieldsRechargeAnnounce > this.m_minTimeSinceShieldsRechargeAnnounce && this.m_shieldQueueGroupRecharged.UpdateShouldFire())
		{
			int fullCount = 0;
			foreach (ShipShieldSpeechHandler.ShieldSpeech speech in this.m_speech)
			{
				if (speech.GetHealth() == 1f)
				{
					fullCount++;
				}
			}
			// One affected shield speaks for itself unless four shields are full, which plays the
			// all-recharged trigger; any other case plays the generic one.
			if (this.m_shieldQueueGroupRecharged.m_affectedShields.Count == 1 && fullCount != 4)
			{
				ShipShieldSpeechHandler.ShieldSpeech affectedShield = this.m_shieldQueueGroupRecharged.m_affectedShields[0];
				affectedShield.DoRechargeSpeech();
			}
			else if (fullCount == 4)
			{
				Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(this.m_speechTriggerAllRecharged, null, null);
			}
			else
			{
				Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(this.m_speechTriggerRecharged, null, null);
			}
			this.m_timeSinceShieldsRechargeAnnounce = 0f;
		}
	}

	[SerializeField]
	private ShipShieldSpeechHandler.ShieldSpeech[] m_speech;

	[SerializeField]
	private CrewMiscSpeechTriggers.SpeechExternalTrigger m_speechTriggerHealth33;

	[SerializeField]
	private CrewMiscSpeechTriggers.SpeechExternalTrigger m_speechTriggerHealth0;

	[SerializeField]
	private CrewMiscSpeechTriggers.SpeechExternalTrigger m_speechTriggerRecharged;

	[SerializeField]
	private CrewMiscSpeechTriggers.SpeechExternalTrigger m_speechTriggerAllHealth0;

	[SerializeField]
	private CrewMiscSpeechTriggers.SpeechExternalTrigger m_speechTriggerAllRecharged;

	[SerializeField]
	private float m_minTimeSinceShieldsLowAnnounce = 20f;

	[SerializeField]
	private float m_minTimeSinceShieldsOutAnnounce = 10f;

	[SerializeField]
	private float m_minTimeSinceShieldsRechargeAnnounce = 10f;

	[SerializeField]
	private float m_announcementDelay;

	private float m_timeSinceShieldsLowAnnounce;

	private float m_timeSinceShieldsOutAnnounce;

	private float m_timeSinceShieldsRechargeAnnounce;

	private ShipShieldSpeechHandler.ShieldQueueGroup m_shieldQueueGroupRecharged = new ShipShieldSpeechHandler.ShieldQueueGroup();

	private ShipShieldSpeechHandler.ShieldQueueGroup m_shieldQueueGroupLow = new ShipShieldSpeechHandler.ShieldQueueGroup();

	private ShipShieldSpeechHandler.ShieldQueueGroup m_shieldQueueGroupOut = new ShipShieldSpeechHandler.ShieldQueueGroup();

	private List<float> m_healthLastFrame = new List<float>();

	/// <summary>
	/// Pairs one shield with its own three speech triggers for single-shield announcements.
	/// </summary>
	[Serializable]
	private struct ShieldSpeech
	{
		public float GetHealth()
		{
			return this.m_shield.GetNormalisedHealth();
		}

		public void DoRechargeSpeech()
		{
			Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(this.m_speechTriggerRecharged, null, null);
		}

		public void DoOutSpeech()
		{
			Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(this.m_speechTriggerHealth0, null, null);
		}

		public void DoLowSpeech()
		{
			Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(this.m_speechTriggerHealth33, null, null);
		}

		[SerializeField]
		private ShipShieldDamageable m_shield;

		[SerializeField]
		private CrewMiscSpeechTriggers.SpeechExternalTrigger m_speechTriggerHealth33;

		[SerializeField]
		private CrewMiscSpeechTriggers.SpeechExternalTrigger m_speechTriggerHealth0;

		[SerializeField]
		private CrewMiscSpeechTriggers.SpeechExternalTrigger m_speechTriggerRecharged;
	}

	/// <summary>
	/// Collects shields for one kind of announcement and holds them until a delay runs out.
	/// </summary>
	private class ShieldQueueGroup
	{
		/// <summary>
		/// The first shield queued clears the old list and starts the delay; later ones join
		/// without resetting it. Contains compares the struct's fields, so the same shield with the
		/// same triggers is not added twice.
		/// </summary>
		public void Queue(ShipShieldSpeechHandler.ShieldSpeech shield, float delay)
		{
			if (!this.m_queued)
			{
				this.m_affectedShields.Clear();
				this.m_queued = true;
				this.m_affectedShields.Add(shield);
				this.m_queueDelay = delay;
				return;
			}
			if (!this.m_affectedShields.Contains(shield))
			{
				this.m_affectedShields.Add(shield);
			}
		}

		/// <summary>
		/// Counts the delay down by the frame time on each call and fires once it drops below zero,
		/// keeping the list for the caller to read. Example: a delay of 0 fires on the first call
		/// after queuing.
		/// </summary>
		public bool UpdateShouldFire()
		{
			if (this.m_queued)
			{
				this.m_queueDelay -= Time.deltaTime;
				if (this.m_queueDelay < 0f)
				{
					this.m_queued = false;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Drops the pending announcement but keeps the list, which the next Queue clears.
		/// </summary>
		public void Cancel()
		{
			this.m_queued = false;
		}

		public List<ShipShieldSpeechHandler.ShieldSpeech> m_affectedShields = new List<ShipShieldSpeechHandler.ShieldSpeech>();

		private bool m_queued;

		private float m_queueDelay;
	}
}
