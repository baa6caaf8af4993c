/*
 * A navigation object that, when used, adds an orbit instruction to the navigation system with a
 * range between the configured minimum and maximum, 150 and 300 by default.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class NonTaggableOrbitNavigation : NavigationObject
{
	[SerializeField]
	private float m_orbitRangeMin = 150f;

	[SerializeField]
	private float m_orbitRangeMax = 300f;

	public override void StartNavigateUsing(ShipSystems shipSystems)
	{
		shipSystems.GetNavigationSystem().AddInstruction(new NavigationInstructionOrbit(shipSystems, this, this.m_orbitRangeMin, this.m_orbitRangeMax), true);
	}
}
