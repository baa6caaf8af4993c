/*
 * Spawns enemy fighter waves and drains the escorted freighter's hull while the freighter is
 * outside the mission's start area. A caller must first call StartSpawning to reset the counters,
 * then call ManualSpawnerUpdate each frame, because the class has no Update of its own.
 * StopSpawning halts the spawning and removes the alert. Start builds the red event alert once
 * from localised text. Speech requests made along the way are kept so that OnDestroy can remove
 * them from the top bar queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FreighterEnemySpawner : MonoBehaviour
{
	private const string c_differentAreaAlert = "mission_event_bar_freighter_area";

	private const string c_anotherAreaHelpSpeech = "mission_speech_c01_m06_under_attack";
	private const string c_anotherAreaCommanderHintSpeech = "mission_speech_c01_m06_buckle_down_hint";

	[SerializeField] private float m_spawnDelay;
	[SerializeField] private float m_speechDelay = 20f;
	[SerializeField] private int m_maxSpawns = 2;
	[SerializeField] private FighterSpawnerPreset m_fightersToSpawnDifferentArea;
	[SerializeField] private float m_damagePerSecond;

	[SerializeField] private NonPlayerShipFreighterBehaviour m_freighter;

	private bool m_spawning = false;
	private float m_timer = 0f;
	private float m_speechCountdown = 0f;
	private int m_numberOfSpawns = 0;
	private List<TopBarInfoQueue.TopBarRequest> m_topBarRequestsCreated = new List<TopBarInfoQueue.TopBarRequest> ();

	private EventAlertController.ActiveEventAlert m_eventAlert;

	void Start ()
	{
		m_eventAlert = new EventAlertController.ActiveEventAlert (JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText (c_differentAreaAlert).GetProcessed (), EventAlertDisplay.BackgroundType.Red, false, false, 50, ProcessedLanguageData.ProcessedString.Empty);
	}

	public void StartSpawning()
	{
		m_spawning = true;
		m_timer = 0f;
		m_speechCountdown = 0f;
		m_numberOfSpawns = 0;
	}

	void OnDestroy ()
	{
		foreach (TopBarInfoQueue.TopBarRequest request in m_topBarRequestsCreated)
		{
			JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest (request);
		}
	}

	public void StopSpawning()
	{
		m_spawning = false;

		JalreFen.Singleton<EventAlertController>.Instance.RemoveActiveAlert (m_eventAlert);
	}

	public void ManualSpawnerUpdate()
	{
		// All work pauses while the freighter is in the start area, and the timer does not advance
		// during that time.
		if (m_spawning && m_freighter.GetObjectTracker().GetCurrentAreaData() != JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().GetStartArea())
		{
			m_timer += Time.deltaTime;

			// Spawn n fires once the timer passes m_spawnDelay times n; with a delay of 30 and two
			// spawns, waves come at 30s and 60s.
			if (m_numberOfSpawns < m_maxSpawns && m_timer > m_spawnDelay * (m_numberOfSpawns + 1))
			{
				FighterSpawnerPreset.FighterSpawnerWave fighterWavePreset = m_fightersToSpawnDifferentArea.GetRandomWave ();

				Transform spawningHierarchy = JalreFen.Singleton<AreaManager>.Instance.GetSpawningHierarchy (m_freighter.GetObjectTracker ().GetCurrentAreaData(), true);

				FighterWing wing = new FighterWing ();

				foreach (GameObject fighterSpawnPrefab in fighterWavePreset.m_fightersToSpawn)
				{
					GameObject newFighter = (GameObject)Instantiate (fighterSpawnPrefab, spawningHierarchy);

					// Fighters appear at a random point 300 units from this spawner, not from the
					// freighter.
					newFighter.transform.position = transform.position + (UnityEngine.Random.onUnitSphere * 300f);

					FighterWingMember wingMember = newFighter.GetComponent<FighterWingMember> ();

					if (wingMember != null)
					{
						wingMember.AddToWing (wing);
					}
				}

				m_numberOfSpawns++;
			}

			if (m_numberOfSpawns > 0)
			{
				// The countdown starts at zero, so the first speech plays on the first frame after
				// a wave.
				m_speechCountdown -= Time.deltaTime;

				if (m_speechCountdown < 0f)
				{
					m_speechCountdown = m_speechDelay;
					DoDifferentAreaSpeechRequest ();
				}

				// Registered on every frame while waves are out; StopSpawning removes it.
				JalreFen.Singleton<EventAlertController>.Instance.RegisterActiveAlert (m_eventAlert);

				// Damage scales with frame time to give m_damagePerSecond per second; for example,
				// 5 per second at 60 fps is about 0.083 per frame.
				float damage = m_damagePerSecond * Time.deltaTime;
				DamageInformation di = new DamageInformation (DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.ShipWeaponStandard, 0f, damage, damage, DamageInformation.DamageTeam.EnemySource, DamageInformation.EffectHintType.NoEffect, null);
				di.SetSuppressHitAudio (true);
				DamageableCollider.DamageHitInfo sihi = default(DamageableCollider.DamageHitInfo);

				m_freighter.GetHullHealth ().DoDirectDamage (ref sihi, di);
			}
		}
	}

	private void DoDifferentAreaSpeechRequest()
	{
		TopBarInfoQueue.TopBarRequest topBarRequest = null;

		// Range(0, 2) yields 0 or 1, which picks either the commander's hint or the freighter's
		// own call for help.
		switch (UnityEngine.Random.Range (0, 2))
		{
			case 0:
				topBarRequest = TopBarInfoQueue.TopBarRequest.Speech (JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText (c_anotherAreaCommanderHintSpeech).GetProcessed (new ProcessedLanguageData.ProcessedString[]{ m_freighter.GetObjectTracker ().GetCurrentAreaData ().GetFullNameFormattedInline () }), JalreFen.Singleton<TopBarInfoQueue>.Instance.GetCommandSpeaker (), "SPEECH_SHIP_EXTERNAL_START", JalreFen.Singleton<TopBarInfoQueue>.Instance.GetCommandJabberText (), "SPEECH_SHIP_EXTERNAL_STOP", JalreFen.Singleton<Jabberer>.Instance.GetStandardExternalSetting(), 0f, false, false);
				JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest (topBarRequest);
				break;
			case 1:
				topBarRequest = m_freighter.GetShipSpeaker ().DoSpeech (JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText (c_anotherAreaHelpSpeech).GetProcessed(new ProcessedLanguageData.ProcessedString[]{m_freighter.GetObjectTracker().GetCurrentAreaData().GetFullNameFormattedInline()}), 0f, 10f);
				break;
		}

		// Kept so that OnDestroy can withdraw any request that is still queued.
		m_topBarRequestsCreated.Add (topBarRequest);
	}
}
