/*
 * Kills every enemy after a delay, using coroutines so each ship explodes at its own random time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionEventActionDestroyAllEnemies : MissionEventAction
{
    [SerializeField] private float m_initialDelay;
    [SerializeField] private float m_minExplodeDelay;
    [SerializeField] private float m_maxExplodeDelay;

    public override void PerformAction()
    {
        StartCoroutine(DoAllDeaths());
    }

    private IEnumerator DoAllDeaths()
    {
        // All timing starts after the initial delay; the enemy list is read only once it has
        // passed.
        yield return new WaitForSeconds(m_initialDelay);

        foreach (TargetIdentifier ti in JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam))
        {
            // One coroutine per ship gives each its own random delay between m_minExplodeDelay and
            // m_maxExplodeDelay.
            StartCoroutine(DestroyAfterDelay(ti));
        }

        foreach (OnBoardTarget obt in JalreFen.Singleton<OnBoardTargetManager>.Instance.GetTargetsFor(OnBoardTarget.TargetTeam.EnemyTeam))
        {
            // Enemies aboard the ship are incapacitated at once, with no per-target delay.
            obt.GetAvatar().GetHealthState().InstantIncapacitate(true);
        }
    }

    private IEnumerator DestroyAfterDelay(TargetIdentifier ti)
    {
        yield return new WaitForSeconds(Random.Range(m_minExplodeDelay, m_maxExplodeDelay));

        // Only ships with the standard AI playlist are destroyed; any other enemy target is left
        // as is.
        NonPlayerShipStandardAIPlaylist ai = ti.GetComponent<NonPlayerShipStandardAIPlaylist>();
        if (ai != null)
        {
            ai.DoDestroy(null);
        }
    }
}
