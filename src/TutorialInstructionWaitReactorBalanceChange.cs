/*
 * Tutorial step that shows prompts and blocks features until a chosen reactor system holds an
 * exact number of allocated units. If the selected crew member is missing or not an engineer, it
 * clears the objective and winds the playlist back to an earlier instruction, so the tutorial
 * repeats from there.
 */
using UnityEngine;
using JalreFen;

public class TutorialInstructionWaitReactorBalanceChange : TutorialInstructionBase
{
    [SerializeField]
    int m_systemIndex;
    [SerializeField]
    int m_targetValue;
    [SerializeField]
    [NamedText]
    string[] m_promptNamedTextsMouse;
    [SerializeField]
    [NamedText]
    string[] m_promptNamedTextsController;
    [SerializeField]
    GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
    [SerializeField]
    string[] m_pointerHints;

    [SerializeField]
    TutorialInstructionBase m_windBackTo;

    [SerializeField]
    TutorialPlaylist m_playlist;

    public override void DoBegin()
    {
        for (int i = 0; i < m_promptNamedTextsMouse.Length; i++)
        {
            // One request per mouse prompt, with the controller prompt read at the same index, so
            // the controller array needs at least as many entries.
            var infoRequest = TopBarInfoQueue.TopBarRequest.Standard(Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouse[i]).GetProcessed(), Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsController[i]).GetProcessed(), null, i * 10, m_promptNamedTextsMouse.Length == 1 ? 0 : 10, (m_promptNamedTextsMouse.Length - 1) * 10);
            if (m_pointerHints != null && i < m_pointerHints.Length && !string.IsNullOrEmpty(m_pointerHints[i]))
            {
                string[] pointers = m_pointerHints[i].Split(",".ToCharArray());
                foreach (string p in pointers)
                {
                    infoRequest.AddPointerHint(new HintArrowPointerManager.PointerHint(p));
                }
            }

            RegisterRequest(infoRequest);
        }

        Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);

    }

    public override void DoFinish()
    {
        Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);

        ClearAllRequests();
    }

    public override InstructionBaseRunResult Run()
    {
        CharacterAvatar character = Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter();

        // WindBackTo cancels the playlist's runner and resets its index, so after IsFinished the
        // next instruction the playlist queues is m_windBackTo.
        if (character == null || character.GetCrewMemberData().GetRolePrimary().GetRoleType() != "CrewRole_Engineer")
        {
            ClearObjective();
            m_playlist.WindBackTo(m_windBackTo);
            return InstructionBaseRunResult.IsFinished;
        }
        // Needs exact equality; m_systemIndex must be a valid index into the reactor's system
        // list.
        if (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor().GetAllSystems()[m_systemIndex].GetCurrentAllocatedUnits() == m_targetValue)
        {
            return InstructionBaseRunResult.IsFinished;
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
