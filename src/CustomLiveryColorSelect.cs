/*
 * Colour swatch palette linking the canvas and the HSV picker. At load, it ranks the image's
 * opaque colours by how often they occur, in coarse buckets alongside eight defaults, and fills
 * the swatches in that order. A picker change is forwarded to the canvas and deselects every
 * swatch. Clicking a swatch sends its colour to both the canvas and the picker. SaveCurrentColour
 * pushes a changed picker colour onto the front of the row.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomLiveryColorSelect : MonoBehaviour
{
	private class ColorPair
	{
		public Color m_colour;

		public int m_count;
	}

	/// <summary>
	/// Dictionary key that quantises each channel to 0..8 via RoundToInt(c * 8). For example, red
	/// 0.55 gives 4.4, which rounds to 4, the same key as 0.5.
	/// </summary>
	private class VagueColor
	{
		private int m_r;

		private int m_g;

		private int m_b;

		public VagueColor(Color c)
		{
			m_r = Mathf.RoundToInt(c.r * 8f);
			m_g = Mathf.RoundToInt(c.g * 8f);
			m_b = Mathf.RoundToInt(c.b * 8f);
		}

		public override bool Equals(object obj)
		{
			if (obj is VagueColor)
			{
				VagueColor other = (VagueColor)obj;
				return m_r == other.m_r && m_g == other.m_g && m_b == other.m_b;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return m_r.GetHashCode() + (m_g * 123).GetHashCode() + (m_b * 5812).GetHashCode();
		}
	}

	[SerializeField]
	private CustomLiveryCanvasState m_canvasState;

	[SerializeField]
	private CustomLiveryRecentColour[] m_recentColours;

	[SerializeField]
	private CustomLiveryColorPicker m_colorPicker;

	private bool m_hasChanged;

	/// <summary>
	/// The defaults start with count 0. They rank after any colour that occurs in the image, so
	/// they fill swatches the image leaves empty.
	/// </summary>
	private Color[] m_defaultColors = new Color[8]
	{
		Color.white,
		Color.red,
		Color.green,
		Color.blue,
		Color.yellow,
		Color.black,
		Color.cyan,
		Color.magenta
	};

	public void SelectColor(Color c)
	{
		m_canvasState.SelectColor(c);
		m_colorPicker.FromColor(c);
	}

	/// <summary>
	/// Pixels with alpha exactly 0 are skipped. The first colour seen in a bucket represents it, so
	/// a default keeps its own colour even when image pixels share its bucket. The sort is
	/// descending by count, and List.Sort gives no fixed order among equal counts.
	/// </summary>
	public void InitialiseFromColors(Color[] cIn)
	{
		List<ColorPair> pairs = new List<ColorPair>();
		Dictionary<VagueColor, ColorPair> pairsByColour = new Dictionary<VagueColor, ColorPair>();
		Color[] defaultColors = m_defaultColors;
		foreach (Color color in defaultColors)
		{
			ColorPair colorPair = new ColorPair();
			colorPair.m_colour = color;
			VagueColor key = new VagueColor(color);
			pairs.Add(colorPair);
			pairsByColour[key] = colorPair;
		}
		Color[] pixels = cIn;
		foreach (Color pixel in pixels)
		{
			if (!(pixel.a == 0f))
			{
				new Color(pixel.r, pixel.g, pixel.b);
				ColorPair pair = null;
				VagueColor pixelKey = new VagueColor(pixel);
				pairsByColour.TryGetValue(pixelKey, out pair);
				if (pair == null)
				{
					pair = new ColorPair();
					pair.m_colour = pixel;
					pairs.Add(pair);
					pairsByColour[pixelKey] = pair;
				}
				pair.m_count++;
			}
		}
		pairs.Sort((ColorPair a, ColorPair b) => b.m_count - a.m_count);
		for (int j = 0; j < m_recentColours.Length; j++)
		{
			if (j < pairs.Count)
			{
				m_recentColours[j].SetData(pairs[j].m_colour);
			}
		}
	}

	/// <summary>
	/// Acts once per picker change. An exact Color match with any swatch skips saving. Otherwise
	/// swatches shift toward the end, dropping the last colour, and the new colour goes in front as
	/// the active one.
	/// </summary>
	public void SaveCurrentColour()
	{
		if (m_hasChanged)
		{
			m_hasChanged = false;
			bool alreadySaved = false;
			CustomLiveryRecentColour[] recentColours = m_recentColours;
			foreach (CustomLiveryRecentColour recentColour in recentColours)
			{
				if (recentColour.GetColour() == m_colorPicker.GetColor())
				{
					alreadySaved = true;
				}
			}
			if (!alreadySaved)
			{
				for (int j = m_recentColours.Length - 1; j > 0; j--)
				{
					m_recentColours[j].SetData(m_recentColours[j - 1].GetColour());
					m_recentColours[j].SetActive(active: false);
				}
				m_recentColours[0].SetActive(active: true);
				m_recentColours[0].SetData(m_colorPicker.GetColor());
			}
		}
	}

	public CustomLiveryRecentColour[] GetRecentColourHandlers()
	{
		return m_recentColours;
	}

	public void Awake()
	{
		// Any picker change marks the colour as unsaved and clears swatch selection, since the
		// colour may no longer match a swatch.
		m_colorPicker.OnColorChange += delegate(Color color)
		{
			m_hasChanged = true;
			m_canvasState.SelectColor(color);
			for (int j = 0; j < m_recentColours.Length; j++)
			{
				m_recentColours[j].SetActive(active: false);
			}
		};
		for (int i = 0; i < m_recentColours.Length; i++)
		{
			CustomLiveryRecentColour swatch = m_recentColours[i];
			// Every swatch starts white; only swatch 0 starts marked active.
			swatch.Setup(i, i == 0);
			swatch.OnClickCallback = HandleRecentColor;
		}
	}

	/// <summary>
	/// The clicked swatch becomes the only one marked active.
	/// </summary>
	private void HandleRecentColor(int index)
	{
		CustomLiveryRecentColour selected = m_recentColours[index];
		m_canvasState.SelectColor(selected.GetColour());
		m_colorPicker.FromColor(selected.GetColour());
		for (int i = 0; i < m_recentColours.Length; i++)
		{
			m_recentColours[i].SetActive(i == index);
		}
	}
}
