/*
 * Runs a tutorial step that shows role-specific information while the player inspects crew
 * members, and ends after a fixed time. With nothing selected it shows generic mouse and
 * controller prompts. When the selected crew member's primary role changes, Run replaces those
 * with the prompts from every pairing for that role. m_currentRoleShowing holds the role on show,
 * so the top bar is rebuilt only when it changes, while frame time adds up against m_maxTime.
 */
using UnityEngine;

public class TutorialInstructionSelectCharacterForInfo : TutorialInstructionBase
{
    [System.Serializable]
    public class CrewMemberInfo
    {
        [SerializeField] public string m_crewMemberRoleIndentifier;
        [SerializeField][NamedText] public string[] m_prompts = null;

    }

    /// <summary>
    /// Role identifiers may repeat; ShowForCrewmember adds the prompts of every matching entry.
    /// </summary>
    [SerializeField] private CrewMemberInfo[] m_crewPairings = null; 
    [SerializeField] private float m_maxTime = 0.0f;

    [SerializeField][NamedText] private string[] m_promptNamedTextsMouse;
    [SerializeField][NamedText] private string[] m_promptNamedTextsController;
    [SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    /// <summary>
    /// Seconds accumulated in Run; the step finishes once this exceeds m_maxTime.
    /// </summary>
    private float m_waitTime = 0.0f;
    /// <summary>
    /// This is the role whose prompts are on the top bar; null means the generic prompts from
    /// ShowNone are shown.
    /// </summary>
    private string m_currentRoleShowing = null;

    public override void DoBegin()
    {
        m_waitTime = 0f;
        ShowNone();
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
    }

    private void ShowNone()
    {
        ClearAllRequests();              
        for (int i = 0; i < m_promptNamedTextsMouse.Length; ++i)
        {
            TopBarInfoQueue.TopBarRequest currentRow = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouse[i]).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsController[i]).GetProcessed(), null, i * 10.0f, m_promptNamedTextsMouse.Length == 1 ? 0.0f : 10.0f, (m_promptNamedTextsMouse.Length - 1) * 10.0f);
            RegisterRequest(currentRow);
        }
    }

    private void ShowForCrewmember(string roleType)
    {
        ClearAllRequests();
        // If no pairing matches the role, the top bar stays empty until the selection changes.
        foreach(var crewMember in m_crewPairings)
        {
            if (crewMember.m_crewMemberRoleIndentifier == roleType)
            {
                for (int i = 0; i < crewMember.m_prompts.Length; ++i)
                {
                    // Role prompts pass null as the controller text. Row i again gets i*10, then
                    // 10 (0 for one prompt), then (n-1)*10.
                    TopBarInfoQueue.TopBarRequest currentRow = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(crewMember.m_prompts[i]).GetProcessed(), null, null, i * 10.0f, crewMember.m_prompts.Length == 1 ? 0.0f : 10.0f, (crewMember.m_prompts.Length - 1) * 10.0f);
                    RegisterRequest(currentRow);

                }
            }
        }
    }

    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
        ClearAllRequests();
    }

    public override InstructionBaseRunResult Run()
    {
        CharacterAvatar character = JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter();

        string thisRole = null;
        if (character != null)
        {
            thisRole = character.GetCrewMemberData().GetRolePrimary().GetRoleType();
        }
        if (thisRole != m_currentRoleShowing)
        {
            // Deselecting everyone returns the top bar to the generic prompts.
            if (thisRole == null)
            {
                ShowNone();
            }
            else
            {
                ShowForCrewmember(thisRole);
            }
            m_currentRoleShowing = thisRole;
        }

        m_waitTime += Time.deltaTime;
        // The timer runs whatever is selected. With m_maxTime at 0, the step ends on the first Run
        // whose frame time is positive.
        if (m_waitTime > m_maxTime)
        {
            return InstructionBaseRunResult.IsFinished;
        }
       
        return InstructionBaseRunResult.IsStillRunning;
    }
}
