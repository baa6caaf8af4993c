/*
 * Runs as a coroutine from Start to drive one scripted test run. It begins takeoff, puts every
 * ship shield into overdrive, and polls each frame until the motion state reaches NormalFlight. It
 * then jumps to the configured area, can grant crew XP, and waits five seconds. When m_maxPower is
 * set it moves reactor power into one system. Finally it tags every enemy target and polls until
 * the enemy list is empty, then logs the time.
 */
using System.Collections;
using UnityEngine;

public class AutoTestFullWeapons : MonoBehaviour
{
    [SerializeField]
    private AreaData m_jumpTo;
    [SerializeField]
    private bool m_maxPower = true;
    [SerializeField]
    private bool m_maxLevel = true;

    private IEnumerator Start()
    {
        // Take off.
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().StartTakeOff();

        //Turn on overdrive.
        foreach (ShipShieldDamageable shield in JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShields())
        {
            shield.SetOverdrive(true);
        }

        // Wait for the takeoff to complete.
        while (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState() != PlayerShipMotionControl.CurrentShipState.NormalFlight)
        {
            // Yielding null resumes the loop on the next frame, so the state is checked once per
            // frame.
            yield return null;
        }

        // Jump away.
        JalreFen.Singleton<AreaManager>.Instance.JumpToArea(m_jumpTo);

        if (m_maxLevel)
        {
            // Give maximum XP to all the crew.
            foreach (CharacterAvatar crew in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
            {
                // Adds the same fixed XP amount to each crew member's primary role, one call per
                // crew member.
                crew.GetCrewMemberData().GetRolePrimary().ModifyXP(999999);
            }
        }
        // Wait for a bit to give target identifiers a chance to update.
        yield return new WaitForSeconds(5.0f);

        // Override power to put on all of one power.
        if (m_maxPower)
        {
            ShipReactor react = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor();
            // Systems are taken by fixed index in the reactor's list: 3, 0, 1 and 2, named
            // umbrella, front, rear and side by these locals.
            ReactorDrivenSystem umbrella = react.GetAllSystems()[3];
            ReactorDrivenSystem front = react.GetAllSystems()[0];
            ReactorDrivenSystem rear = react.GetAllSystems()[1];
            ReactorDrivenSystem side = react.GetAllSystems()[2];
            // Each decrease is paired with an increase to rear, so power taken from umbrella,
            // front and side is moved into rear one step at a time.
            react.DecreasePowerToSystem(umbrella);
            react.IncreasePowerToSystem(rear, playSound: false);
            react.DecreasePowerToSystem(front);
            react.IncreasePowerToSystem(rear, playSound: false);
            react.DecreasePowerToSystem(side);
            react.IncreasePowerToSystem(rear, playSound: false);
        }
        else
        {
            ShipReactor react = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor();
            ReactorDrivenSystem umbrella = react.GetAllSystems()[2];
        }

        // Add all enemies to tagged list.
        foreach (TargetIdentifier item in JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam))
        {
            item.SetTagged();
        }

        // Wait for all targets to be destroyed.
        while (JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam).Count > 0)
        {
            yield return null;
        }

        // Time.time is the seconds since the game started, read at the start of the frame that saw
        // the list empty.
        Debug.Log("COMPLETED: " + Time.time);
    }
}
