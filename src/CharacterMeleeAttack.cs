using JalreFen;
using UnityEngine;
using WingroveAudio;

/// <summary>
/// Animation-event handlers for a punch: one plays the swing sound, the other applies damage.
/// </summary>
public class CharacterMeleeAttack : MonoBehaviour
{
	// Token: 0x06000E05 RID: 3589 RVA: 0x0004448D File Offset: 0x0004268D
	public void MeleeAttackStart()
	{
		WingroveRoot.Instance.PostEventGO("PUNCH_ATTEMPT", this.m_audioVoice.GetAudioVoiceTarget());
	}

	// Token: 0x06000E06 RID: 3590 RVA: 0x000444A8 File Offset: 0x000426A8
	public void MeleeAttackHit()
	{
		DamageInformation damageInformation = new DamageInformation(DamageInformation.DamageType.DirectOnly, DamageInformation.DamageSource.InternalWeapon, 1f, this.m_punchDamageBase, this.m_punchDamageBase, this.m_damageTeamSource, DamageInformation.EffectHintType.PunchEffect, this.m_owner);
		// Damage is a sphere of radius 1 at the attack point, limited to the configured layers and
		// using the base punch damage.
		damageInformation.SetLooseDistance();
		Singleton<DamageUtils>.Instance.DoSphereDamageSecondary(this.m_meleeAttackPosition.position, damageInformation, 1f, null, this.m_damageToLayers);
	}

	// Token: 0x04000C4F RID: 3151
	[SerializeField]
	private Transform m_meleeAttackPosition;

	// Token: 0x04000C50 RID: 3152
	[SerializeField]
	private LayerMask m_damageToLayers;

	// Token: 0x04000C51 RID: 3153
	[SerializeField]
	private DamageInformation.DamageTeam m_damageTeamSource;

	// Token: 0x04000C52 RID: 3154
	[SerializeField]
	private float m_punchDamageBase;

	// Token: 0x04000C53 RID: 3155
	[SerializeField]
	private WingroveAudioVoice m_audioVoice;

	// Token: 0x04000C54 RID: 3156
	[SerializeField]
	private CharacterAvatar m_owner;
}
