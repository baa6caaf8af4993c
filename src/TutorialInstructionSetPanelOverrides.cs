/*
 * Runs a one-shot tutorial step that applies panel override references to ship stations or to
 * carryable items, then pushes block settings and finishes on its first Run. DoFinish pops the
 * settings but does not revert the overrides.
 */
using UnityEngine;

public class TutorialInstructionSetPanelOverrides : TutorialInstructionBase
{
	/// <summary>
	/// Each entry is one override rule. m_all targets every station GetAllStationsExceptPassenger
	/// returns, m_carryableItem targets carryable items, and otherwise only stations of
	/// m_stationType are targeted.
	/// </summary>
	[System.Serializable]
	public class LockStations
	{
		[SerializeField] public ShipStations.StationType m_stationType;
		[SerializeField] public bool m_carryableItem = false;
		[SerializeField] public bool m_all = false;
		[SerializeField] public string m_panelOverrideReference;
	}
	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
	[SerializeField] private LockStations[] m_panelOverrides = null;

	public override void DoBegin()
	{
		foreach (var panelSpec in m_panelOverrides)
		{
			// m_all is checked first, so it wins over m_carryableItem and m_stationType when more
			// than one is set.
			if (panelSpec.m_all)
			{
				foreach ( var station in  JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetAllStationsExceptPassenger())
				{
					station.SetPanelOverride(panelSpec.m_panelOverrideReference);
				}
			}
			else if (panelSpec.m_carryableItem)
			{
				JalreFen.Singleton<ContextControl>.Instance.SetCarryableItemOverride(panelSpec.m_panelOverrideReference);
			}
			else
			{
				// Every station of the matching type gets the override, not just the first one
				// found.
				foreach (var station in JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetAllStationsExceptPassenger())
				{
					if (station.GetStationType() == panelSpec.m_stationType)
					{
						station.SetPanelOverride(panelSpec.m_panelOverrideReference);
					}
				}
			}
		}

		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
	}

	public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
	}
    
	public override InstructionBaseRunResult Run()
    {
        return InstructionBaseRunResult.IsFinished;
    }
}
