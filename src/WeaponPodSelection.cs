/*
 * Drives a turret that carries one weapon pod per weapon definition of the equipped upgrade. Start
 * finds a pod under each prefab spawn node, marks the first active and hands its weapon, barrels,
 * animator and muzzle particles to the controlled turret weapon. A switch runs as a coroutine
 * through deactivate, rotate and activate delays with no weapon selected meanwhile, and happens
 * only with exactly two pods. Charged mode picks from the charged definitions when any exist.
 */
using System.Collections;
using UnityEngine;

public class WeaponPodSelection : MonoBehaviour
{
	private void Start()
	{
		ShipUpgradeEquippableCatalogueItem upgrade = this.m_systemReference.GetUpgrade();
		this.m_weapons = upgrade.GetWeaponDefinitions();
		this.m_weaponsCharged = upgrade.GetWeaponDefinitionsCharged();
		Transform[] prefabSpawnNodes = this.m_systemReference.GetPrefabSpawnNodes();
		// The pod count follows the weapon list, so every index needs a spawn node with a
		// WeaponPod beneath it, found even when inactive.
		this.m_numWeaponPods = this.m_weapons.Length;
		this.m_weaponPods = new WeaponPod[this.m_numWeaponPods];
		for (int i = 0; i < this.m_numWeaponPods; i++)
		{
			this.m_weaponPods[i] = prefabSpawnNodes[i].GetComponentInChildren<WeaponPod>(true);
			this.m_weaponPods[i].GetAnimator().SetBool("Active", i == 0);
		}
		this.SetWeaponToLogic(0);
	}

	/// <summary>
	/// During a switch only the flag changes, and the coroutine's final SetWeaponToLogic applies
	/// it.
	/// </summary>
	public void SetChargedMode(bool isChargedMode)
	{
		if (isChargedMode != this.m_isChargedMode)
		{
			this.m_isChargedMode = isChargedMode;
			if (!this.m_isSwitching)
			{
				this.SetWeaponToLogic(this.m_currentWeaponPod);
			}
		}
	}

	public WeaponDefinition GetWeaponDefinition(int index)
	{
		return this.m_weapons[index];
	}

	private void SetWeaponToLogic(int index)
	{
		// The charged list is used only when it is non-empty and is indexed by the same pod index.
		if (this.m_isChargedMode && this.m_weaponsCharged != null && this.m_weaponsCharged.Length != 0)
		{
			this.m_weaponToControl.SelectWeapon(this.m_weaponsCharged[index]);
		}
		else
		{
			this.m_weaponToControl.SelectWeapon(this.m_weapons[index]);
		}
		this.m_weaponToControl.SelectTransforms(this.m_weaponPods[index].GetFiringTransforms());
		this.m_weaponToControl.SelectAnimators(this.m_weaponPods[index].GetAnimator());
		this.m_weaponToControl.SelectParticleSystem(this.m_weaponPods[index].UseMuzzleParticles(), this.m_weaponPods[index].GetMuzzleParticleSystems(), this.m_weaponPods[index].GetNumToEmit());
	}

	public bool IsComboWeapon()
	{
		return this.m_numWeaponPods > 1;
	}

	public ProcessedLanguageData.ProcessedString GetWeaponName(int index)
	{
		return this.m_weapons[index].GetName(this.m_systemReference.GetUpgrade().GetMarkIndex());
	}

	public int GetCurrentWeapon()
	{
		return this.m_currentWeaponPod;
	}

	/// <summary>
	/// With two pods any other index is the other pod, so one toggle reaches it.
	/// </summary>
	public void SelectWeaponPod(int index)
	{
		if (index != this.m_currentWeaponPod)
		{
			this.SwitchWeapon();
		}
	}

	public void SwitchWeapon()
	{
		// Only two-pod setups switch; with any other count the call does nothing.
		if (this.m_numWeaponPods == 2)
		{
			base.StartCoroutine(this.SwitchWeaponPod());
		}
	}

	public bool CanSwitchWeapon()
	{
		return !this.m_isSwitching;
	}

	private IEnumerator SwitchWeaponPod()
	{
		// Waits out a switch in progress, so each call queues one more toggle; two quick calls end
		// on the original pod.
		while (this.m_isSwitching)
		{
			yield return null;
		}
		this.m_isSwitching = true;
		int fromActiveWeapon = this.m_currentWeaponPod;
		this.m_currentWeaponPod++;
		if (this.m_currentWeaponPod == 2)
		{
			this.m_currentWeaponPod = 0;
		}
		this.m_weaponPods[fromActiveWeapon].GetAnimator().SetBool("Active", false);
		// Clearing the weapon keeps the turret from firing during the swap animation.
		this.m_weaponToControl.SelectWeapon(null);
		yield return new WaitForSeconds(this.m_deactivateDelay);
		// The selection animator bool is true while pod 1 is the active one.
		this.m_weaponPodSelectionAnimator.SetBool("WeaponSwitched", this.m_currentWeaponPod == 1);
		yield return new WaitForSeconds(this.m_rotateDelay);
		this.m_weaponPods[this.m_currentWeaponPod].GetAnimator().SetBool("Active", true);
		yield return new WaitForSeconds(this.m_activateDelay);
		this.SetWeaponToLogic(this.m_currentWeaponPod);
		this.m_isSwitching = false;
		yield break;
	}

	[SerializeField]
	private Animator m_weaponPodSelectionAnimator;

	[SerializeField]
	private ShipUpgradeSystemReference m_systemReference;

	[SerializeField]
	private ShipTurretWeapon m_weaponToControl;

	[SerializeField]
	private float m_deactivateDelay = 0.25f;

	[SerializeField]
	private float m_rotateDelay = 0.5f;

	[SerializeField]
	private float m_activateDelay = 0.25f;

	private WeaponPod[] m_weaponPods;

	private WeaponDefinition[] m_weapons;

	private WeaponDefinition[] m_weaponsCharged;

	private int m_numWeaponPods;

	private int m_currentWeaponPod;

	private bool m_isSwitching;

	private bool m_isChargedMode;
}
