/*
 * Copies crew appearance and equipment onto a fixed set of character graphics, pairing crew list
 * entries with graphics by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMenuCrewHolograms : MonoBehaviour
{
    [SerializeField]
    private CharacterGraphics[] m_crewGraphics;

    public void SetUp(List<CrewMemberData> cmd)
    {
        for (int i = 0; i < cmd.Count; i++)
        {
            // Crew past the number of graphics are skipped, and spare graphics keep what they
            // showed before. For example, 5 crew with 4 graphics sets four.
            if (i < m_crewGraphics.Length)
            {
                m_crewGraphics[i].SetFromAppearanceSetUp(cmd[i].GetAppearance());
                m_crewGraphics[i].SetFromEquipment(cmd[i].GetEquipment());

                // Each graphic's object must carry a CharacterAnimation, or GetComponent returns
                // null and this call throws.
                m_crewGraphics[i].gameObject.GetComponent<CharacterAnimation>().SetMemorialHologramIndex(i);
            }
        }
    }
}
