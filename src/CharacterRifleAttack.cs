/*
 * Fires the weapon held by a boarder or crew member, and when gravity was off last frame, pushes
 * the character back as recoil.
 */
using JalreFen;
using UnityEngine;

public class CharacterRifleAttack : MonoBehaviour
{
	[SerializeField]
	private bool m_isEnemyBoarder;

	[SerializeField]
	private CharacterAvatar m_characterAvatar;

	[SerializeField]
	private float m_zeroGKickStrength;

	public void DoRifleAttackFire()
	{
		if (m_isEnemyBoarder)
		{
			m_characterAvatar.GetEnemyBoarderController().GetWeapon().Fire(OnBoardTarget.TargetTeam.EnemyTeam, m_characterAvatar);
		}
		else
		{
			OnBoardProjectileLauncher launcher = m_characterAvatar.GetInMissionController().GetCurrentCarriedItem().GetComponent<OnBoardProjectileLauncher>();
			// A carried item without a launcher fires nothing, but the zero-gravity kick below
			// still applies.
			if (launcher != null)
			{
				launcher.Fire(OnBoardTarget.TargetTeam.PlayerTeam, m_characterAvatar);
			}
		}
		if (!Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetGravityGenerator()
			.WasGravityOnLastFrame())
		{
			// The added velocity is the negated ship-local forward direction times
			// m_zeroGKickStrength; for example, a strength of 2 gives twice the reverse of
			// forward.
			m_characterAvatar.GetMovementController().AddMotionVelocityGravity(-m_characterAvatar.GetPositionConverter().GetShipLocalFowardDirection() * m_zeroGKickStrength);
		}
	}
}
