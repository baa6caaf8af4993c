/*
 * Tutorial step that prompts the player to turn on the tractor beam. Each prompt carries a pointer
 * hint, and the masked features stay blocked while the step runs. It finishes when the beam is
 * active. If m_windBackIfDeselected is set, leaving the cargo bay winds m_playlist back to
 * m_windBackTo and ends this step.
 */
using UnityEngine;
using System;

public class TutorialInstructionWaitForTractorActivate : TutorialInstructionBase {

	[SerializeField] [NamedText] private String[] m_prompts;
	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
	[SerializeField] private String m_pointerHintName;
	[SerializeField] private bool m_windBackIfDeselected;
	[SerializeField] private TutorialPlaylist m_playlist;
	[SerializeField] private TutorialInstructionBase m_windBackTo;

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void	DoBegin() {

		for (int i = 0; i < m_prompts.Length; ++i) {
			TopBarInfoQueue.TopBarRequest req = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_prompts[i]).GetProcessed(), null, null, ((float)i) * 10f, (m_prompts.Length == 1) ? 0f : 10f , (float)(m_prompts.Length - 1) * 10f);
			// Every prompt gets the same hint name, so the arrow stays up across the whole prompt
			// sequence.
			req.AddPointerHint(new HintArrowPointerManager.PointerHint(m_pointerHintName));
			RegisterRequest(req);
		}

		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void DoFinish() {

		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
		ClearAllRequests();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override InstructionBaseRunResult Run() {

		// Checked before deselection, so if the beam turns on in the same frame the player leaves
		// the station, that counts as success, not a wind-back.
		if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().IsTractorBeamActive()) {
			return InstructionBaseRunResult.IsFinished;
		}

		if (m_windBackIfDeselected) {

			bool deselected = true;
			// Deselected unless a crew character is selected and its current station is the cargo
			// bay; no selection or no station both count as deselected.
			if (JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter() != null && JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter().GetInMissionController().GetCurrentStation() != null && JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter().GetInMissionController().GetCurrentStation().GetStationType() == ShipStations.StationType.CargoBay) {
				deselected = false;
			}

			if (deselected) {
				// The playlist is wound back first, then the step reports IsFinished so that it
				// ends.
				m_playlist.WindBackTo(m_windBackTo);
				return InstructionBaseRunResult.IsFinished;
			}
		}

		return InstructionBaseRunResult.IsStillRunning;
	}	
}
