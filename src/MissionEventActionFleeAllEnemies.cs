using UnityEngine;

public class MissionEventActionFleeAllEnemies : MissionEventAction
{
    public override void PerformAction()
    {
        foreach (TargetIdentifier ti in JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam))
        {
            ti.GetComponent<NonPlayerShipStandardAIPlaylist>().Flee();
        }
    }
}
