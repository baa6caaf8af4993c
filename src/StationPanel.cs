/*
 * Base class for station panels. SetUp stores the character and station before calling the
 * SetUpInternal hook, so an override can already read them through GetStation and GetCharacter.
 */
using UnityEngine;

public abstract class StationPanel : MonoBehaviour
{
	private CharacterAvatar m_characterAvatar;

	private Station m_station;

	/// <summary>
	/// The default does nothing. Subclasses override it for their own setup.
	/// </summary>
	protected virtual void SetUpInternal(CharacterAvatar forCharacter, Station forStation)
	{
	}

	public void SetUp(CharacterAvatar forCharacter, Station forStation)
	{
		this.m_characterAvatar = forCharacter;
		this.m_station = forStation;
		this.SetUpInternal(forCharacter, forStation);
	}

	public Station GetStation()
	{
		return this.m_station;
	}

	public CharacterAvatar GetCharacter()
	{
		return this.m_characterAvatar;
	}
}
