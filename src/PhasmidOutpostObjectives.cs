/*
 * Turns the outpost's events into two scripted mission objectives: destroy the shield generators,
 * then destroy the reactor core. Start builds both from localized text and the outpost's area and
 * subscribes to the outpost's events. The generator objective is only registered and refreshed
 * each frame once the monitored objective is complete, showing a destroyed-of-total count, while
 * the reactor objective appears when the reactor is exposed and tracks its normalised health as a
 * bar.
 */
using UnityEngine;
using JalreFen;

public class PhasmidOutpostObjectives : MonoBehaviour
{
	[SerializeField]
	private MissionObjectiveBase m_objectiveToMonitor;

	[SerializeField]
	private PhasmidOutpost m_outpost;

	private MissionObjectiveCustomScripted m_destroyShieldGenerators;

	private MissionObjectiveCustomScripted m_destroyReactorCore;

	private void Start()
	{
		this.m_destroyShieldGenerators = new MissionObjectiveCustomScripted(Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_phasmid_outpost_shields").GetProcessed(), this.m_outpost.GetArea());
		this.m_destroyReactorCore = new MissionObjectiveCustomScripted(Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_phasmid_outpost_reactor").GetProcessed(), this.m_outpost.GetArea());
		this.m_destroyReactorCore.SetDisplayType(ObjectiveManager.MissionObjectiveInProgressDisplayType.HealthBar);
		this.m_destroyShieldGenerators.SetDisplayType(ObjectiveManager.MissionObjectiveInProgressDisplayType.ObjectCount);
		// Progress counts destroyed generators: with 4 total and 1 alive this is 3 out of 4.
		this.m_destroyShieldGenerators.m_progressValue = this.m_outpost.GetNumberShieldGeneratorsTotal() - this.m_outpost.GetNumberShieldGeneratorsAlive();
		this.m_destroyShieldGenerators.m_progressMaxValue = this.m_outpost.GetNumberShieldGeneratorsTotal();
		// The outpost's Start and this Start subscribe independently, so either may run first.
		this.m_outpost.OnReactorExposed += this.OnReactorExposed;
		this.m_outpost.OnDestroyed += this.OnOutpostDestroyed;
	}

	private void OnReactorExposed()
	{
		this.m_destroyShieldGenerators.SetObjectiveState(ObjectiveManager.MissionObjectiveState.Complete);
		// Registering the reactor objective here keeps it hidden until every generator is gone.
		this.m_destroyReactorCore.SetObjectiveRegistered(true);
	}

	private void OnOutpostDestroyed()
	{
		this.m_destroyReactorCore.SetObjectiveState(ObjectiveManager.MissionObjectiveState.Complete);
	}

	private void Update()
	{
		if (this.m_objectiveToMonitor.GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.Complete)
		{
			// Runs every frame while the monitored objective is complete, so registration is
			// repeated and the counts and reactor health always show current values.
			this.m_destroyShieldGenerators.SetObjectiveRegistered(true);
			this.m_destroyShieldGenerators.m_progressValue = this.m_outpost.GetNumberShieldGeneratorsTotal() - this.m_outpost.GetNumberShieldGeneratorsAlive();
			this.m_destroyShieldGenerators.m_progressMaxValue = this.m_outpost.GetNumberShieldGeneratorsTotal();
			this.m_destroyReactorCore.m_progressBarValue = this.m_outpost.GetNormalisedReactorHealth();
		}
	}
}
