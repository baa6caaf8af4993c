/*
 * Tutorial step that shows mouse and controller prompts and finishes either after a set time or
 * once the player has pressed the button on every prompt. DoBegin builds the requests, keeps them
 * in m_allRequests for Run to check, attaches optional pointer hints and pushes the feature-block
 * mask. DoFinish pops the mask and clears the requests.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialInstructionTextDuration : TutorialInstructionBase {

	[SerializeField] private float m_minTime;

	[SerializeField] [NamedText] private String[] m_promptNamedTextsMouse;
	[SerializeField] [NamedText] private String[] m_promptNamedTextsController;
	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
	[SerializeField] private String[] m_pointerHints;
	[SerializeField] private bool m_doContinueButton;

	private float m_waitTime;
	private int m_numZooms;
	private ShipCamera m_previousCamera;

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	private List<TopBarInfoQueue.TopBarRequest> m_allRequests = new List<TopBarInfoQueue.TopBarRequest>();

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void	DoBegin() {
		
		// Cleared so a rerun of this step does not keep requests or time from an earlier begin.
		m_allRequests.Clear();
		m_waitTime = 0f;

		for (int i = 0; i < m_promptNamedTextsMouse.Length; ++i) {
			// In button mode every prompt gets 0 for its first two timing values instead of the
			// stagger; otherwise, with two prompts, the first values are 0 and 10.
			TopBarInfoQueue.TopBarRequest req = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouse[i]).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsController[i]).GetProcessed(), null, (m_doContinueButton) ? 0f : ((float)i) * 10f, (m_promptNamedTextsMouse.Length == 1 || m_doContinueButton) ? 0f : 10f , (float)(m_promptNamedTextsMouse.Length - 1) * 10f );
			if (m_doContinueButton) {
				req.SetIsWaitForButton();
			}

			m_allRequests.Add(req);

			// Hints are matched to prompts by index, and a missing or empty entry gives that
			// prompt no arrow. An entry such as "a,b" is split on commas into two pointer hints on
			// the same request.
			if (m_pointerHints != null && i < m_pointerHints.Length && !String.IsNullOrEmpty(m_pointerHints[i])) {
				String[] hintNames = m_pointerHints[i].Split(",".ToCharArray());
				foreach (String hintName in hintNames) {
					req.AddPointerHint(new HintArrowPointerManager.PointerHint(hintName));
				}
			}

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

		// Every request must report its button pressed; with no prompts the loop never runs, isAll
		// stays true and the step finishes at once.
		if (m_doContinueButton) {
            bool isAll = true;
            foreach (TopBarInfoQueue.TopBarRequest req in m_allRequests) {
                if (!req.IsButtonPressed()) {
                    isAll = false;
                }
            }

			if (isAll) {
				return InstructionBaseRunResult.IsFinished;
			}
		}
		else {
			m_waitTime += Time.deltaTime;
			// The finish comes a quarter second early: with m_minTime 5 it fires once the summed
			// frame time passes 4.75.
			if (m_waitTime > m_minTime - 0.25f) {
				return InstructionBaseRunResult.IsFinished;
			}
		}

		return InstructionBaseRunResult.IsStillRunning;
	}	
}
