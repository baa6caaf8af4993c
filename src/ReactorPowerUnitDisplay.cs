/*
 * Controls the sprite of one power-unit pip. Each setter records the new state and changes the
 * sprite only when the state differs. m_currentState starts at Unset, so the first call of any
 * setter always assigns a sprite.
 */
using UnityEngine;

public class ReactorPowerUnitDisplay : MonoBehaviour
{
	[SerializeField]
	private tk2dSprite m_sprite;

	[SerializeField]
	private string m_spriteFull;

	[SerializeField]
	private string m_spriteFullBoost;

	[SerializeField]
	private string m_spriteFullOverdrive;
	
	[SerializeField]
	private string m_spriteEmpty;

	[SerializeField]
	private string m_spriteForDeactivated01;

	[SerializeField]
	private string m_spriteForDeactivated02;

	[SerializeField]
	private string m_spriteLocked;
	
	private enum State
	{
		Unset,
		Deactivated,
		DeactivatedRed,
		Empty,
		Full,
		FullBoost,
		FullOverdrive,
		Locked
	}

	private State m_currentState;

	/// <summary>
	/// redDamage picks the second deactivated sprite and its own state, so switching between the
	/// two deactivated looks still updates the sprite.
	/// </summary>
	public void SetDeactivated(bool redDamage)
	{
		if (redDamage)
		{
			if (m_currentState != State.DeactivatedRed)
			{
				m_currentState = State.DeactivatedRed;
				m_sprite.SetSprite(m_spriteForDeactivated02);
			}
		}
		else
		{
			if (m_currentState != State.Deactivated)
			{
				m_currentState = State.Deactivated;
				m_sprite.SetSprite(m_spriteForDeactivated01);
			}
		}
	}

	public void SetEmpty()
	{
		if (m_currentState != State.Empty)
		{
			m_currentState = State.Empty;
			m_sprite.SetSprite(m_spriteEmpty);
		}
	}

	public void SetLocked()
	{
		if (m_currentState != State.Locked)
		{
			m_currentState = State.Locked;
			m_sprite.SetSprite(m_spriteLocked);
		}
	}
	
	/// <summary>
	/// boost is tested first, so when both flags are true the boost sprite is shown.
	/// </summary>
	public void SetFull(bool boost, bool overdrive)
	{
		if (boost)
		{
			if (m_currentState != State.FullBoost)
			{
				m_currentState = State.FullBoost;
				m_sprite.SetSprite(m_spriteFullBoost);
			}
		}
		else if (overdrive)
		{
			if (m_currentState != State.FullOverdrive)
			{
				m_currentState = State.FullOverdrive;
				m_sprite.SetSprite(m_spriteFullOverdrive);
			}
		}
		else
		{
			if (m_currentState != State.Full)
			{
				m_currentState = State.Full;
				m_sprite.SetSprite(m_spriteFull);
			}
		}
	}
}
