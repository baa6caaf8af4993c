/*
 * Pushes a feature-block mask that blocks unreliable systems, keeps it for 300 seconds, then pops
 * the same mask instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionEventActionPauseUnreliable : MissionEventAction
{
	public override void PerformAction() {
		StartCoroutine(BlockUnreliable());
	}

	private IEnumerator BlockUnreliable() {
		GameFeatureBlockSettings.GameFeatureBlockSettingsMask blockMask = new GameFeatureBlockSettings.GameFeatureBlockSettingsMask();
		blockMask.m_blockUnreliableSystems = true;
		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(blockMask);

		// WaitForSeconds counts scaled time, so the block lasts longer while the game is slowed or
		// paused.
		yield return new WaitForSeconds(300);

		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(blockMask);
	}
}
