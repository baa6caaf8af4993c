/*
 * Makes one enemy flee: the ship that can flee, is not already fleeing and has the longest active
 * timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionEventActionFleeFighter : MissionEventAction
{
    public override void PerformAction()
    {
        List<TargetIdentifier> targets = JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam);

        NonPlayerShipStandardAIPlaylist npssaiToFlee = null;
        // Starting at 0 with a strict comparison means ships whose active timer is 0 are never
        // chosen.
        float longestTimer = 0.0f;

        foreach (TargetIdentifier ti in targets)
        {
            NonPlayerShipStandardAIPlaylist checkAI = ti.GetComponent<NonPlayerShipStandardAIPlaylist>();
            if (checkAI != null)
            {
                float checkTimer = checkAI.GetActiveTimer();
                if (checkAI.CanFlee() && checkTimer > longestTimer && !checkAI.IsFleeing())
                {
                    npssaiToFlee = checkAI;
                    longestTimer = checkTimer;
                }
            }
        }

        // When no ship qualifies, nothing flees.
        if(npssaiToFlee != null)
        {
            npssaiToFlee.Flee();
        }
    }
}
