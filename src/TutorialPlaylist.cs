/*
 * Feeds a list of tutorial instructions one at a time to an instruction runner, starting on enable
 * when the tutorial should run. Each frame the runner updates, and whenever it goes idle the next
 * instruction is queued, so several short instructions can run in one frame. After the last
 * instruction, the tutorial is marked completed in campaign data when the run filter applies.
 * WindBackTo lets an instruction restart the sequence from an earlier entry.
 */
using UnityEngine;
using JalreFen;

public class TutorialPlaylist : MonoBehaviour
{
    [SerializeField]
    TutorialInstructionBase[] m_allInstructions;
    [SerializeField]
    InstructionRunner m_instructionRunner;
    [SerializeField]
    bool m_blockTopBarHints = true;
    [SerializeField]
    string m_tutorialName;
    [SerializeField]
    bool m_useRunFilter;
    int m_currentInstruction;

    bool m_isRunning;

    /// <summary>
    /// Without the filter or a name the tutorial always runs; otherwise it runs only if not already
    /// completed.
    /// </summary>
    bool ShouldRun()
    {
        if (!m_useRunFilter || string.IsNullOrEmpty(m_tutorialName))
        {
            return true;
        }

        return !Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().HasCompletedExtraTutorial(m_tutorialName);
    }

    void OnEnable()
    {
        if (ShouldRun())
        {
            if (m_blockTopBarHints && Singleton<TopBarMissionTipsConstant>.Instance != null)
            {
                Singleton<TopBarMissionTipsConstant>.Instance.SetDisabledForMission(true);
            }
            m_isRunning = true;
        }
    }

    void DoUpdate()
    {
        // Post-increment moves the index past this instruction, so the next idle call takes the
        // following one.
        int current = m_currentInstruction++;
        if(current< m_allInstructions.Length)
        {
            m_instructionRunner.QueueAction(m_allInstructions[current]);
            m_instructionRunner.DoUpdate();
        }
        else
        {
            if (m_useRunFilter && !string.IsNullOrEmpty(m_tutorialName))
            {
                Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().SetExtraTutorialCompleted(m_tutorialName);
            }
            m_isRunning = false;
        }
    }

    void Update()
    {
        if (m_isRunning)
        {
            m_instructionRunner.DoUpdate();
            while (m_instructionRunner.IsIdle() && m_isRunning)
            {
                DoUpdate();
            }
        }
    }

    public void SetList(TutorialInstructionBase[] list)
    {
        m_allInstructions = list;
    }

    /// <summary>
    /// If the instruction is not in the list, the index stays as it was; the runner is cancelled
    /// either way, so Update queues from the current index.
    /// </summary>
    public void WindBackTo(TutorialInstructionBase instruction)
    {
        for (int i = 0; i < m_allInstructions.Length; i++)
        {
            if (instruction == m_allInstructions[i])
            {
                m_currentInstruction = i;
                break;
            }
        }
        m_instructionRunner.CancelAll();
    }
}
