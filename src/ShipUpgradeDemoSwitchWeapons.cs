/*
 * Runs a looping demo of a two-weapon pod by switching weapon animators on and off, or holds the
 * only weapon active when the upgrade defines one weapon. UpdateSystem is subscribed to the system
 * reference's OnUpdateSystem event in Awake. It rebuilds the animator list from the spawn nodes,
 * resets the parent animator, and restarts the demo coroutine. After a disable, OnEnable runs
 * UpdateSystem again if an upgrade is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShipUpgradeDemoSwitchWeapons : MonoBehaviour
{
	[SerializeField]
	private Animator m_animator = null;

	[SerializeField]
	private ShipUpgradeSystemReference m_systemReference = null;

	private List<Animator> m_animators = new List<Animator>( 2 );

	private bool m_hasBeenDisabled;

	private void Awake()
	{
		m_systemReference.OnUpdateSystem += UpdateSystem;
	}

	/// <summary>
	/// Takes the first WeaponPod under each spawn node, inactive ones included; nodes without a pod
	/// add nothing, so the list can be shorter than the node count.
	/// </summary>
	private void GetAnimators()
	{
		Transform[] spawnNodes = m_systemReference.GetPrefabSpawnNodes();

		m_animators.Clear();
		foreach( Transform node in spawnNodes )
		{
			WeaponPod weaponPod = node.GetComponentInChildren<WeaponPod>( true );
			if( weaponPod != null )
			{
				m_animators.Add( weaponPod.GetAnimator() );
			}
		}
	}

	private void UpdateSystem()
	{
		if( m_systemReference.GetUpgrade().GetWeaponDefinitions().Length > 1 )
		{
			GetAnimators();

			m_animator.SetBool( "WeaponSwitched", false );
			// Steps the animator five seconds at once, so the reset to WeaponSwitched false
			// settles immediately instead of blending over frames.
			m_animator.Update( 5 );

			// Indexes 0 and 1 need two pods to have been found; both start inactive, and the
			// coroutine then turns them on in turn.
			m_animators[0].SetBool( "Active", false );
			m_animators[1].SetBool( "Active", false );

			m_animators[0].Update( Time.deltaTime );
			m_animators[1].Update( Time.deltaTime );

			// Stopping first keeps a single demo loop running when the system updates repeatedly.
			StopAllCoroutines();
			StartCoroutine( DemoSwitchWeapons() );
		}
		else
		{
			StopAllCoroutines();

			GetAnimators();

			m_animator.SetBool( "WeaponSwitched", false );
			m_animator.Update( 5 );

			m_animators[0].SetBool( "Active", true );
			m_animators[0].Update( Time.deltaTime );
		}
	}

	private void OnDisable()
	{
		m_hasBeenDisabled = true;
	}

	private void OnEnable()
	{
		// Only reruns after an earlier disable and when an upgrade is set; otherwise the state
		// comes from OnUpdateSystem.
		if( m_hasBeenDisabled && m_systemReference.GetUpgrade() != null )
		{
			m_hasBeenDisabled = false;

			UpdateSystem();
		}
	}

	/// <summary>
	/// One cycle takes 2.5 + 0.3 + 1.0 + 2.5 + 0.3 + 1.0 = 7.6 seconds: weapon 0 active, parent
	/// switches, weapon 1 active, parent switches back; repeats until StopAllCoroutines.
	/// </summary>
	private IEnumerator DemoSwitchWeapons()
	{
		while( true )
		{
			m_animators[0].SetBool( "Active", true );

			yield return new WaitForSeconds( 2.5f );

			m_animators[0].SetBool( "Active", false );

			yield return new WaitForSeconds( 0.3f );

			m_animator.SetBool( "WeaponSwitched", true );

			yield return new WaitForSeconds( 1.0f );

			m_animators[1].SetBool( "Active", true );

			yield return new WaitForSeconds( 2.5f );

			m_animators[1].SetBool( "Active", false );

			yield return new WaitForSeconds( 0.3f );

			m_animator.SetBool( "WeaponSwitched", false );

			yield return new WaitForSeconds( 1.0f );
		}
	}
}
