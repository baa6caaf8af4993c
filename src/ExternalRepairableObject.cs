/*
 * Combines module slots into one repairable object. It reports whether every slot is filled and
 * repaired, returns the module of the first unfinished slot, and resolves a localized name and the
 * object's current area. When enabled, it mirrors the combined state onto two animator damage
 * flags.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using JalreFen;
using UnityEngine;

public class ExternalRepairableObject : MonoBehaviour
{
	[SerializeField]
	private List<ExternalRepairableObjectModuleSlot> m_moduleSlots;

	[SerializeField]
	[NamedText]
	private string m_objectName;

	[SerializeField]
	private MissionObjectLocator m_objectLocator;

	[SerializeField]
	private Animator m_repairedAnimator;

	[SerializeField]
	private bool m_useRepairedAnimator;

	private bool m_currentlyFullyRepaired;

	/// <summary>
	/// Every slot is queried, with no early exit, and an empty slot list counts as fully repaired.
	/// </summary>
	public bool IsFullyRepaired()
	{
		bool allRepaired = true;
		for (int i = 0; i < m_moduleSlots.Count; i++)
		{
			bool slotRepaired = m_moduleSlots[i].IsOccupiedAndRepaired();
			allRepaired &= slotRepaired;
		}
		return allRepaired;
	}

	public List<ExternalRepairableObjectModuleSlot> GetRepairSlots()
	{
		return m_moduleSlots;
	}

	public ProcessedLanguageData.ProcessedString GetObjectName()
	{
		return Singleton<LanguageCatalogue>.Instance.GetNamedText(m_objectName).GetProcessed();
	}

	public AreaData GetLocation()
	{
		return m_objectLocator.GetCurrentAreaData();
	}

	public ExternalRepairableObjectModuleInteractive GetNextPartToRepair()
	{
		for (int i = 0; i < m_moduleSlots.Count; i++)
		{
			if (!m_moduleSlots[i].IsOccupiedAndRepaired())
			{
				return m_moduleSlots[i].GetModule();
			}
		}
		return null;
	}

	private void Update()
	{
		if (m_useRepairedAnimator)
		{
			bool isFullyRepaired = IsFullyRepaired();
			// The flags are written only on a change, and the cached value starts false, so
			// nothing is written until the object first becomes fully repaired.
			if (m_currentlyFullyRepaired != isFullyRepaired)
			{
				m_currentlyFullyRepaired = isFullyRepaired;
				m_repairedAnimator.SetBool("ProbeDamaged", !m_currentlyFullyRepaired);
				m_repairedAnimator.SetBool("ModuleDamaged", !m_currentlyFullyRepaired);
			}
		}
	}
}
