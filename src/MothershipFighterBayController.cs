/*
 * Launches fighter waves from a mothership bay and keeps the number of live fighters between a
 * minimum and a maximum. Update advances a timer only while no launch is running. After
 * m_minTimeBetweenLaunches it prunes destroyed fighters and starts DoSpawn if the count is below
 * the minimum, or below the maximum once m_maxTimeBetweenLaunches has passed. DoSpawn opens the
 * doors, spawns a wave at the launch points and closes the doors again, while m_isSpawning blocks
 * overlapping launches. DoBigLaunch queues a launch from the big preset and makes later launches
 * below the minimum use it as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MothershipFighterBayController : MissionEventAction
{
	[SerializeField] private FighterSpawnerPreset m_fighterSpawnPreset;
	[SerializeField] private FighterSpawnerPreset m_fighterSpawnPresetBig;
	[SerializeField] private Transform[] m_launchPositions;
	[SerializeField] private float m_minTimeBetweenLaunches;
	[SerializeField] private float m_maxTimeBetweenLaunches;
	[SerializeField] private int m_maxFightersActive;
	[SerializeField] private int m_minFightersActive;
	[SerializeField] private float m_initialDelay;
	[SerializeField] private float m_doorsDelay;
	[SerializeField] private Animator m_doorsAnimator;

	private bool m_isSpawning = false;
	private float m_timeSinceSpawn = 0f;
	private bool m_isBigLaunchActive = false;

	private List<GameObject> m_currentFighters = new List<GameObject>();

	void Start ()
	{
		// The random start shifts the first launch by up to five seconds either way.
		m_timeSinceSpawn = UnityEngine.Random.Range (-5f, 5f);
	}

	void Update ()
	{
		if (!m_isSpawning)
		{
			m_timeSinceSpawn += Time.deltaTime;

			if (m_timeSinceSpawn > m_minTimeBetweenLaunches)
			{
				int numFighters = m_currentFighters.Count;

				for (int i = 0; i < numFighters; i++)
				{
					// Destroyed fighters compare equal to null in Unity; removing them in place
					// needs the index and the count stepped back.
					if (m_currentFighters [i] == null)
					{
						m_currentFighters.RemoveAt (i);
						i--;
						numFighters--;
					}
				}

				if (numFighters < m_minFightersActive)
				{
					// A negative reset adds up to five seconds of extra wait before the next
					// check.
					m_timeSinceSpawn = UnityEngine.Random.Range (-5f, 0f);

					if (m_isBigLaunchActive)
					{
						StartCoroutine (DoSpawn (true));
					}
					else
					{
						StartCoroutine (DoSpawn (false));
					}
				}
				else if (numFighters < m_maxFightersActive && m_timeSinceSpawn > m_maxTimeBetweenLaunches)
				{
					m_timeSinceSpawn = UnityEngine.Random.Range (-5f, 0f);
					StartCoroutine (DoSpawn (false));
				}
			}
		}
	}

	public void DoBigLaunch()
	{
		m_isBigLaunchActive = true;

		StartCoroutine (QueueBigLaunch ());
	}

	private IEnumerator QueueBigLaunch()
	{
		while (m_isSpawning)
		{
			yield return null;
		}

		StartCoroutine (DoSpawn (true));
	}

	private IEnumerator DoSpawn(bool bigLaunch)
	{
		m_isSpawning = true;

		m_doorsAnimator.SetBool ("IsOpen", true);

		yield return new WaitForSeconds (m_doorsDelay);

		FighterSpawnerPreset.FighterSpawnerWave fighterWavePreset = bigLaunch ? m_fighterSpawnPresetBig.GetRandomWave () : m_fighterSpawnPreset.GetRandomWave ();

		FighterWing wing = new FighterWing ();

		int launchIdx = 0;

		foreach (GameObject fighterSpawnPrefab in fighterWavePreset.m_fightersToSpawn)
		{
			GameObject newFighter = (GameObject)Instantiate (fighterSpawnPrefab);

			// Each fighter takes the next launch point in order.
			newFighter.transform.SetPositionAndRotation (m_launchPositions [launchIdx].position, m_launchPositions [launchIdx].rotation);
			newFighter.transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy (true);

			FighterWingMember wingMember = newFighter.GetComponent<FighterWingMember> ();

			if (wingMember != null)
			{
				wingMember.AddToWing (wing);
			}

			launchIdx++;

			newFighter.GetComponent<NonPlayerShipStandardAIPlaylist> ().DoLaunch ();

			m_currentFighters.Add (newFighter);

			// The wave stops early once the active count reaches m_maxFightersActive.
			if (m_currentFighters.Count >= m_maxFightersActive)
			{
				break;
			}
		}

		yield return new WaitForSeconds (m_doorsDelay);

		m_doorsAnimator.SetBool ("IsOpen", false);

		yield return new WaitForSeconds (m_doorsDelay);

		m_isSpawning = false;
	}

	/// <summary>
	/// The bay acts through Update and DoBigLaunch; this mission action does nothing.
	/// </summary>
	public override void PerformAction()
	{
	}
}
