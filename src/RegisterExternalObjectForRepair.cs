/*
 * At Start, assigns the configured module as the requirement of the configured slot, which also
 * points the slot's deposit at the module's grabbable.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class RegisterExternalObjectForRepair : MonoBehaviour
{
	[SerializeField]
	private ExternalRepairableObjectModuleSlot m_moduleSlot;

	[SerializeField]
	private ExternalRepairableObjectModuleInteractive m_module;

	private void Start()
	{
		m_moduleSlot.SetRepairRequired(m_module);
	}
}
