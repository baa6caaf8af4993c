/*
 * Plays a destruction animation in a coroutine, then opens the queen after m_queenUnfurlDelay
 * seconds and triggers its wormhole after a further m_queenActivateWormholeDelay seconds. The
 * delays add, so with 2 and 3 the wormhole starts 5 seconds after DoDestroy. It also exposes a
 * bomb landing position.
 */
using System.Runtime.CompilerServices;
using System.Collections;
using UnityEngine;

public class Phasmidia : MonoBehaviour
{
	[SerializeField]
	private Animation m_destroyPhasmidiaAnimation;

	[SerializeField]
	private AnimationClip m_destroyPhasmidiaAnimationClip;

	[SerializeField]
	private float m_queenUnfurlDelay;

	[SerializeField]
	private PhasmidQueenController m_phasmidQueen;

	[SerializeField]
	private float m_queenActivateWormholeDelay;

	[SerializeField]
	private Transform m_bombLandTarget;

	public void DoDestroy()
	{
		StartCoroutine(DestroyAnimation());
	}

	private IEnumerator DestroyAnimation()
	{
		m_destroyPhasmidiaAnimation.Play(m_destroyPhasmidiaAnimationClip.name);
		yield return new WaitForSeconds(m_queenUnfurlDelay);
		m_phasmidQueen.SetOpen(true);
		yield return new WaitForSeconds(m_queenActivateWormholeDelay);
		m_phasmidQueen.ActivateWormhole();
		yield break;
	}

	public Vector3 GetBombTargetPosition()
	{
		return m_bombLandTarget.position;
	}
}
