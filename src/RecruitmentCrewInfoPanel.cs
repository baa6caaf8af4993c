/*
 * Shows the current crew against the game mode's required roles and lets the player recruit a
 * selected candidate into it. SetSelected stores the candidate and the mode it came from, then
 * Refresh updates the status objects, every role slot and the role description. The recruit button
 * calls RecruitCurrent, which either adds the candidate straight into a free slot of its role or
 * opens a popup to replace one or two crew members already holding that role. Each successful path
 * saves the candidate, applies the mode's save bookkeeping, raises OnRecruitCrewMember and clears
 * the selection.
 */
using System.Collections.Generic;
using UnityEngine;
using JalreFen;
using System;

public class RecruitmentCrewInfoPanel : MonoBehaviour
{
    [SerializeField] TextSetter m_roleDescriptionArea;

    [SerializeField] GameObject m_crewCompleteStatus;
    [SerializeField] GameObject m_crewIncompleteStatus;

    [SerializeField] GameObject m_compareCrewPopup;
    [SerializeField] GameObject m_singleCrewPopup;
    [SerializeField] RecruitmentCrewRoleSlotInfo[] m_roleSlots;

    [SerializeField] GameObject m_recruitSelected;
    [SerializeField] UISelectable m_recruitButton;

    CrewMemberData m_selectedRecruit;
    /// <summary>
    /// Chooses the extra save update made in DoModeUpdate; Recruit needs none beyond adding the
    /// member.
    /// </summary>
    private Mode m_importMode;
    /// <summary>
    /// Kept as fields and reused by each single-conflict popup to carry the two displayed levels.
    /// </summary>
    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_levelNumberA = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_levelNumberB = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();

    /// <summary>
    /// Raised after the candidate has been written to the save data, with that candidate as the
    /// argument.
    /// </summary>
    public event Action<CrewMemberData> OnRecruitCrewMember;

    void Awake()
    {
        m_recruitButton.OnClick += RecruitCurrent;
    }

    private void DoModeUpdate(CrewMemberData selectedRecruit)
    {
        SaveData sd = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();

        if (m_importMode == Mode.Import)
        {
            sd.SetCrewMemberImported(selectedRecruit);
        }
        else if (m_importMode == Mode.Rescued)
        {
            sd.RemoveFromRescuedList(selectedRecruit);
        }
    }

    void RecruitCurrent()
    {
        if(m_selectedRecruit != null)
        {
            SaveData sd = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();

            List<CrewMemberData> existingCrew = sd.GetAllCrew();
            CrewRoleTypeData[] requiredRoles = Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetRequiredRoles();

            List<CrewRoleTypeData> requiredRoleList = new List<CrewRoleTypeData>();
            // Copied into a list so entries can be struck off without touching the game mode's
            // array.
            requiredRoleList.AddRange(requiredRoles);

            CrewRoleTypeData thisRole = Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(m_selectedRecruit.GetRolePrimary().GetRoleType());
            List<CrewMemberData> conflicts = new List<CrewMemberData>();

            foreach (CrewMemberData cmd in existingCrew)
            {
                CrewRoleTypeData rtd = Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(cmd.GetRolePrimary().GetRoleType());

                // List.Remove strikes off one matching entry per crew member, so duplicate
                // required roles count as separate slots.
                requiredRoleList.Remove(rtd);

                if (rtd == thisRole)
                {
                    conflicts.Add(cmd);
                }
            }

            // Example: required roles Pilot, Gunner, Gunner and one existing Gunner leave Pilot,
            // Gunner, so a Gunner recruit still has a free slot and is added without a popup.
            if (requiredRoleList.Contains(thisRole))
            {
                // no conflicts we can go ahead and add
                sd.AddCrewMember(m_selectedRecruit);
                DoModeUpdate(m_selectedRecruit);
                if(OnRecruitCrewMember!= null)
                {
                    OnRecruitCrewMember(m_selectedRecruit);
                }
                m_selectedRecruit = null;

            }
            else if(conflicts.Count == 1)
            {
                // Displayed levels are one-based: a zero-based level of 2 from the XP shows as 3.
                m_levelNumberA.SetValue(Singleton<CrewRoleCatalogue>.Instance.GetLevelZeroBased(conflicts[0].GetRolePrimary().GetXP()) + 1);
                m_levelNumberB.SetValue(Singleton<CrewRoleCatalogue>.Instance.GetLevelZeroBased(m_selectedRecruit.GetRolePrimary().GetXP()) + 1);

                UIPopupData uipd = new UIPopupData();
                uipd.PopupStartCallback += (uip) =>
                    {
                        // The lambdas capture sd and conflicts but read m_selectedRecruit only
                        // when the player confirms, so a selection change before then changes who
                        // is added.
                        uip.GetComponent<ReplaceCrewmemberWithRecruitPopup>().Setup(m_selectedRecruit,conflicts[0],m_levelNumberA,m_levelNumberB,thisRole, (toReplace) =>
                            {
                                // Always replaces conflicts[0]; the callback argument is not used
                                // here.
                                sd.RemoveCrewMember(conflicts[0]);
                                sd.AddCrewMember(m_selectedRecruit);
                                DoModeUpdate(m_selectedRecruit);
                                if(OnRecruitCrewMember != null)
                                {
                                    OnRecruitCrewMember(m_selectedRecruit);
                                }
                                m_selectedRecruit = null;
                            });
                    };
                Singleton<UIPopupManager>.Instance.DisplayPopup(m_singleCrewPopup, uipd);
            }
            else
            {
                UIPopupData uipd = new UIPopupData();
                uipd.PopupStartCallback += (uip) =>
                {
                    // With two crew in the role, the player picks one and the callback receives it
                    // as toReplace.
                    uip.GetComponent<ReplaceCrewmemberWithRecruitPopup>().Setup(m_selectedRecruit, conflicts[0], conflicts[1], (toReplace) =>
                    {
                        sd.RemoveCrewMember(toReplace);
                        sd.AddCrewMember(m_selectedRecruit);
                        DoModeUpdate(m_selectedRecruit);
                        if (OnRecruitCrewMember != null)
                        {
                            OnRecruitCrewMember(m_selectedRecruit);
                        }
                        m_selectedRecruit = null;
                    });
                };
                Singleton<UIPopupManager>.Instance.DisplayPopup(m_compareCrewPopup, uipd);
            }
        }
    }

    void OnEnable()
    {
        Refresh();
    }

    void Refresh()
    {
        List<CrewMemberData> allMembers = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetAllCrew();
        CrewRoleTypeData[] rtds = Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetRequiredRoles();

        // Complete only when the crew count equals the number of required roles.
        if(allMembers.Count != rtds.Length)
        {
            m_crewCompleteStatus.SetActive(false);
            m_crewIncompleteStatus.SetActive(true);
        }
        else
        {
            m_crewCompleteStatus.SetActive(true);
            m_crewIncompleteStatus.SetActive(false);
        }

        foreach (RecruitmentCrewRoleSlotInfo sb in m_roleSlots)
        {
            // Each slot decides on its own whether it shows as filled, selected or empty.
            sb.SetState(allMembers,m_selectedRecruit);
        }
        if(m_selectedRecruit != null)
        {

            m_recruitSelected.SetActive(true);
            CrewRoleTypeData ct = Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(m_selectedRecruit.GetRolePrimary().GetRoleType());
            m_roleDescriptionArea.SetTextFromLanguageString(ct.GetNamedTextDescription());
        }
        else
        {
            m_recruitSelected.SetActive(false);
        }
    }

    public void SetSelected(CrewMemberData recruit, Mode importMode)
    {
        m_selectedRecruit = recruit;
        this.m_importMode = importMode;
        Refresh();
    }

    public enum Mode
    {
        Recruit,
        Rescued,
        Import,
    }
}
