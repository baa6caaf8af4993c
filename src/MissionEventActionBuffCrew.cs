/*
 * Calls BuffDamageMultiplier on the health state of every crew avatar from the crew spawner.
 */
using UnityEngine;

public class MissionEventActionBuffCrew : MissionEventAction
{
    public override void PerformAction()
    {
        foreach (CharacterAvatar a in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
        {
            a.GetHealthState().BuffDamageMultiplier();
        }
    }
}
