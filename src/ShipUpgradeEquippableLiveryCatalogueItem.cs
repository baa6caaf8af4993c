/*
 * Adds a livery texture to a catalogue item, taken from a direct reference, a Resources path, or a
 * custom livery encoded in the resource name. GetTexture loads synchronously, while GetTextureRR
 * returns either an immediate texture or an asynchronous load request. GetIcon shows the texture
 * for non-empty Livery items and the base icon otherwise.
 */
using UnityEngine;
using UnityEngine.Serialization;
using JalreFen;

public class ShipUpgradeEquippableLiveryCatalogueItem : ShipUpgradeEquippableCatalogueItem
{
	public enum ArtFlipType
	{
		NoFlip,
		FlipX,
		FlipXY,
		FlipY
	}

	[SerializeField]
	private string m_textureResourcesName;

	[SerializeField]
	private Texture2D m_texture;

	[SerializeField]
	private bool m_isEmptyItem;

	[SerializeField]
	private ArtFlipType m_flipInFlipSlot = ArtFlipType.NoFlip;

	public override Texture2D GetIcon()
	{
		if( GetCategoryType() == ShipUpgradeCategoryType.Livery )
		{
			if( m_isEmptyItem )
			{
				return base.GetIcon();
			}
			else
			{
				return GetTexture();
			}
		}
		else
		{
			return base.GetIcon();
		}
	}

	public ArtFlipType GetArtFlipType()
	{
		return m_flipInFlipSlot;
	}

	public bool IsEmptyItem()
    {
		return m_isEmptyItem;
	}

	public Texture2D GetTexture()
    {
		if( m_texture == null )
		{
			// The name "PROFILE" yields no texture from either GetTexture or GetTextureRR.
			if( m_textureResourcesName == "PROFILE" )
			{
				return null;
			}
			else if( m_textureResourcesName.StartsWith("CUSTOM_") )
			{
				return Singleton<CustomLiveryTextures>.Instance.GetCustomLivery( GetCustomRef(), GetCustomIndex() );
			}
			else
			{
				return (Texture2D)Resources.Load( m_textureResourcesName );
			}
		}
		else
		{
			return m_texture;
		}
	}

	/// <summary>
	/// Callers read quickResult when the returned request is null; only the plain Resources path
	/// returns a request, and the "PROFILE" name returns null in both.
	/// </summary>
	public ResourceRequest GetTextureRR( out Texture2D quickResult )
	{
		if( m_texture == null )
		{
			if( m_textureResourcesName == "PROFILE" )
			{
				quickResult = null;
				return null;
			}
			else if( IsCustomLivery() )
			{
				quickResult = Singleton<CustomLiveryTextures>.Instance.GetCustomLivery( GetCustomRef(), GetCustomIndex() );
				return null;
			}
			else
			{
				quickResult = null;
				return Resources.LoadAsync( m_textureResourcesName );
			}
		}
		else
		{
			quickResult = m_texture;
			return null;
		}
	}

	public bool IsCustomLivery()
	{
		// Checks only the prefix; GetCustomRef and GetCustomIndex parse the part after it.
		return m_textureResourcesName.StartsWith( "CUSTOM_" );
	}

	public string GetCustomRef()
	{
		if( m_textureResourcesName.StartsWith("CUSTOM_") )
		{
			// For a name such as "CUSTOM_A12", the ref is the single character "A" and
			// GetCustomIndex parses the rest, giving 12.
			return m_textureResourcesName.Replace("CUSTOM_", "").Substring(0, 1);
		}
		else
		{
			return "";
		}
	}

	public int GetCustomIndex()
	{
		if( m_textureResourcesName.StartsWith("CUSTOM_") )
		{
			// int.Parse throws if the text after the one-character ref is not a whole number.
			return int.Parse( m_textureResourcesName.Replace("CUSTOM_", "").Substring(1) );
		}
		else
		{
			return 0;
		}
	}
}
