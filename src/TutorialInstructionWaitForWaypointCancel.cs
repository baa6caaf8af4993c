/*
 * Tutorial step that shows a run of top bar prompts and blocks chosen features until no navigation
 * option is tagged.
 */
using UnityEngine;
using JalreFen;

public class TutorialInstructionWaitForWaypointCancel : TutorialInstructionBase
{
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
        // One request is made per mouse prompt, paired by index with the controller prompt, so the
        // controller array needs at least as many entries. With three prompts the numeric
        // arguments are 0, 10 and 20, each with 10 and 20.
        for (int i = 0; i < m_promptNamedTextsMouse.Length; i++)
        {
            var infoRequest = TopBarInfoQueue.TopBarRequest.Standard(Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouse[i]).GetProcessed(), Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsController[i]).GetProcessed(), null, i * 10, m_promptNamedTextsMouse.Length == 1 ? 0 : 10, (m_promptNamedTextsMouse.Length - 1) * 10);
            if (m_pointerHints != null && i < m_pointerHints.Length && !string.IsNullOrEmpty(m_pointerHints[i]))
            {
                // Each pointer hint entry is a comma-separated list, giving one PointerHint per
                // part; a missing or empty entry adds none.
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
        // Finishes as soon as no navigation option is tagged, including when none was tagged at
        // the start.
        if (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() == null)
        {
            return InstructionBaseRunResult.IsFinished;
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
