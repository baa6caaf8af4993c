/*
 * Asks the mission manager to spawn a random non-spawn event. It starts from the current mission's
 * allowed categories and removes those the current area forbids. Asteroids block assist events.
 * Hazardous areas block assist and tractor beam events. A black hole blocks everything except
 * uncategorised events.
 */
using UnityEngine;

public class MissionBreakNonSpawnEvent : MissionEventAction
{
    public override void PerformAction()
    {
        bool allowScan = JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().AllowScanEvents();
        bool allowTractor = JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().AllowTractorBeamEvents();
        bool allowAssist = JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().AllowAssistEvents();
        bool allowUncategorised = JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().AllowUncategorisedEvents();

        // Area checks only ever clear flags, so the result is the mission's permissions minus any
        // area restriction, whatever the order.
        if(JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().HasAsteroids())
        {
            allowAssist = false;
        }

        if (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData().GetHazardousInformation() == AreaData.AreaMusicTypeHazardous.Hazardous)
        {
            allowAssist = false;
            allowTractor = false;
        }

        if (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().HasBlackHole())
        {
            allowTractor = false;
            allowScan = false;
            allowAssist = false;
        }

        JalreFen.Singleton<MissionManager>.Instance.SpawnRandomEvent(allowScan, allowTractor, allowAssist, allowUncategorised);
    }
}
