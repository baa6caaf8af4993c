using System.Collections.Generic;
using JalreFen;
using UnityEngine;

/// <summary>
/// Holds the player-painted livery textures, one per custom reference and index, and keeps each
/// as a PNG through FileSystem. A livery never saved starts as a blank, fully transparent texture.
/// The same texture object is handed out on every call, so the livery editor paints straight
/// onto it.
/// </summary>
public class CustomLiveryTextures : Singleton<CustomLiveryTextures>
{
	[SerializeField]
	private string m_filenameFormat = "SpaceCrew_CustomLivery_{0}{1}.png";

	[SerializeField]
	private int m_textureWidth = 64;

	[SerializeField]
	private int m_textureHeight = 32;

	private Dictionary<string, Texture2D> m_liveries = new Dictionary<string, Texture2D>();

	public Texture2D GetCustomLivery(string customRef, int index)
	{
		string filename = GetFilename(customRef, index);
		Texture2D texture;
		if (!m_liveries.TryGetValue(filename, out texture))
		{
			texture = null;
			if (FileSystem.Exists(filename))
			{
				try
				{
					// LoadImage resizes the texture to the PNG's own size.
					texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
					texture.LoadImage(FileSystem.ReadAllBytes(filename));
				}
				catch (System.Exception)
				{
					texture = null;
				}
			}
			if (texture == null)
			{
				texture = new Texture2D(m_textureWidth, m_textureHeight, TextureFormat.RGBA32, false);
				Color[] blank = new Color[m_textureWidth * m_textureHeight];
				for (int i = 0; i < blank.Length; ++i)
				{
					blank[i] = Color.clear;
				}
				texture.SetPixels(blank);
				texture.Apply();
			}
			// Point filtering keeps the painted pixels sharp on the ship.
			texture.filterMode = FilterMode.Point;
			texture.wrapMode = TextureWrapMode.Clamp;
			m_liveries[filename] = texture;
		}
		return texture;
	}

	public void SetCustomLivery(Texture2D texture, string customRef, int index)
	{
		string filename = GetFilename(customRef, index);
		m_liveries[filename] = texture;
		FileSystem.WriteAllBytes(filename, texture.EncodeToPNG());
	}

	private string GetFilename(string customRef, int index)
	{
		// With the default format, reference "A" and index 12 give "SpaceCrew_CustomLivery_A12.png".
		return string.Format(m_filenameFormat, customRef, index);
	}
}
