/*
 * Start looks up the crew member's holster item and keeps its projectile type.
 * DoPhasePistolAttackFire takes a pooled projectile instance for that type, parents it under the
 * ship's loose-items transform and places it at the fire origin. It then sets the projectile up
 * for the player team and posts the firing sound on the voice target.
 */
using JalreFen;
using UnityEngine;

/// <summary>
/// Fires the character's holstered phase pistol from an animation event. The pistol's projectile
/// type is read from the holster item once at Start; without a phase pistol nothing fires.
/// </summary>
public class CharacterPhasePistolAttack : MonoBehaviour
{
	[SerializeField]
	private CharacterAvatar m_characterAvatar;

	[SerializeField]
	private Transform m_fireOriginTransform;

	[SerializeField]
	private WingroveAudio.WingroveAudioVoice m_voice;

	private OnBoardProjectileType m_projectileType;

	private void Start()
	{
		CrewEquipmentCatalogueItem item = m_characterAvatar.GetCrewMemberData().GetEquipment().GetItem(CrewEquipmentCatalogueItem.CrewEquipmentType.HolsterItem);
		if (item != null && item.GetHolsterItemDetails() != null && item.GetHolsterItemDetails().GetHolsterItemType() == CrewEquipmentHolsterItemDetails.HolsterType.PhasePistol)
		{
			// The cast is only reached after the holster type has been checked as PhasePistol.
			m_projectileType = ((CrewEquipmentHolsterItemPhasePistol)item.GetHolsterItemDetails()).GetProjectileType();
		}
	}

	public void DoPhasePistolAttackFire()
	{
		// Left null when Start found no holster item or one of another type, so the fire call does
		// nothing.
		if (m_projectileType == null)
		{
			return;
		}
		int instanceId;
		// The prefab and the instance id it hands back together pick the pool entry.
		GameObject prefab = m_projectileType.GetPrefab(out instanceId);
		GameObject instance = Singleton<PoolManager>.Instance.GetFromPoolNoReparent(prefab, instanceId);
		ShipSystems shipSystems = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
		instance.transform.parent = shipSystems.GetLooseItemsTransform();
		instance.transform.position = m_fireOriginTransform.position;
		// The fire origin's world forward is turned into a nav-mesh-local direction before SetUp,
		// and the avatar is passed along.
		instance.GetComponent<OnBoardProjectile>().SetUp(OnBoardTarget.TargetTeam.PlayerTeam, m_projectileType, shipSystems.WorldDirectionToNavMeshLocalDirection(m_fireOriginTransform.forward), m_characterAvatar);
		WingroveAudio.WingroveRoot.Instance.PostEventGO("ONBOARD_PHASEPISTOL_SMALL01", m_voice.GetAudioVoiceTarget());
	}
}
