/*
 * Orders every enemy-team ship that has the standard AI playlist to flee.
 */
using UnityEngine;

public class MissionEventActionFleeAllEnemies : MissionEventAction
{
    public override void PerformAction()
    {
        foreach (TargetIdentifier ti in JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam))
        {
            NonPlayerShipStandardAIPlaylist ai = ti.GetComponent<NonPlayerShipStandardAIPlaylist>();
            if (ai != null)
            {
                ai.Flee();
            }
        }
    }
}
