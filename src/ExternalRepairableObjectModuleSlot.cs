/*
 * A socket that holds one required module. SetRepairRequired records the module and points the
 * tractor-beam deposit at the module's grabbable. The slot counts as done when it has no
 * requirement, or when the deposit is occupied and the module is repaired. Once the module is
 * repaired, each frame it tries to pull its taggable into alignment from orbit.
 */
using System.Runtime.CompilerServices;
using UnityEngine;


public class ExternalRepairableObjectModuleSlot : MonoBehaviour
{
	[SerializeField]
	private TractorBeamDeposit m_tractorBeamDeposit;

	[SerializeField]
	private TractorBeamDepositTaggableItem m_taggable;

	private ExternalRepairableObjectModuleInteractive m_requiresModule;

	public void SetRepairRequired(ExternalRepairableObjectModuleInteractive module)
	{
		m_requiresModule = module;
		m_tractorBeamDeposit.SetTargetGrabbable(m_requiresModule.GetTractorGrabbable());
	}

	public ExternalRepairableObjectModuleInteractive GetModule()
	{
		return m_requiresModule;
	}

	public bool IsOccupiedAndRepaired()
	{
		return m_requiresModule == null || (m_tractorBeamDeposit.GetOccupiedBy() != null && m_requiresModule.IsRepaired());
	}

	private void Update()
	{
		if (m_requiresModule != null && m_requiresModule.IsRepaired())
		{
			m_taggable.TryToMoveIntoAlignmentFromOrbit();
		}
	}
}
