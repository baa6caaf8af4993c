/*
 * Holds localized text ready for rendering. Each language keeps its strings as PreProcessedString
 * templates, which SetFromRaw builds from raw text by replacing glyph tokens, stripping colour
 * markers and choosing a font index for every character. A template with no '{' is stored as one
 * ProcessedString. Otherwise it is split into fragments around numbered {n} placeholders, and
 * GetProcessed joins those fragments with caller-supplied ProcessedStrings, merging their
 * per-character fonts, colours and line break styles. The single-argument ProcessedString
 * constructor searches a static reference font group, which AddToCatalogue sets when this asset
 * has one.
 */
using static ControlPromptDisplayHelpers;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Asset that lists one ProcessedLanguage per language token, plus the font group that becomes the
/// shared reference for font searches when the asset is catalogued.
/// </summary>
[CreateAssetMenu(menuName = "GarvoFen/Processed Language Data")]
public class ProcessedLanguageData: CatalogueScriptableObject
{
	/// <summary>
	/// Returned by GetIdentifierName as this asset's catalogue name.
	/// </summary>
	[SerializeField]
	private string m_identifierName;

	/// <summary>
	/// One language's strings; the outer asset finds it by exact match on m_languageToken.
	/// </summary>
	[Serializable]
	public class ProcessedLanguage
	{
		[SerializeField]
		private string m_languageToken;
		[SerializeField]
		private ProcessedLanguageData.PreProcessedString[] m_allStrings;
		
		/// <summary>
		/// Shared instance returned whenever a template cannot be filled, so callers can detect it
		/// by reference.
		/// </summary>
		public static ProcessedLanguageData.ProcessedString FormatError => s_formatError;

		public string GetLanguageToken()
		{
			return m_languageToken;
		}

		public ProcessedLanguageData.PreProcessedString[] GetAllStrings()
		{
			return m_allStrings;
		}

		public void SetAllStrings(ProcessedLanguageData.PreProcessedString[] toSet)
		{
			m_allStrings = toSet;
		}

		/// <summary>
		/// Rebuilds the whole array from the raw data, discarding earlier strings. Every string
		/// keeps its raw version and gets default font 0 and line break style 0. Each goes through
		/// the substitution-table constructor, so glyph tokens, colour markers and fallback fonts
		/// are resolved here, before any GetProcessed call.
		/// </summary>
		public void SetFromRaw(RawLanguageData rld, FontGlyphSubstitutionTable substitutions, FontGroup searchFontGroup)
		{
			RawLanguageData.RawLanguageString[] allStrings = rld.GetAllStrings();
			m_allStrings = new ProcessedLanguageData.PreProcessedString[allStrings.Length];

			int index = 0;
			foreach (RawLanguageData.RawLanguageString rawString in allStrings)
			{
				m_allStrings[index] = new ProcessedLanguageData.PreProcessedString(rawString.m_languageKey, rawString.m_containedText, substitutions, rawString.m_version, 0, searchFontGroup, 0);
				index++;
			}
		}

		/// <summary>
		/// m_allStrings stays null until SetAllStrings or SetFromRaw assigns it.
		/// </summary>
		public ProcessedLanguage(string languageToken)
		{
			m_languageToken = languageToken;
		}

		/// <summary>
		/// Built with the plain constructor on font 0, so it does no font search and does not need
		/// the reference font group.
		/// </summary>
		static ProcessedLanguageData.ProcessedString s_formatError = new ProcessedLanguageData.ProcessedString("***FORMAT ERROR***", 0);
	}


	/// <summary>
	/// Colour instruction for one character. m_override is false only in the parameterless form,
	/// which keeps the current colour. The Color form sets an explicit colour, and the bool form
	/// stores m_returnToDefault as given.
	/// </summary>
	[Serializable]
	public class FontColor
	{
		[SerializeField]
		bool m_override;
		[SerializeField]
		Color m_color;
		[SerializeField]
		bool m_returnToDefault;

		public FontColor(Color c)
		{
			m_override = true;
			m_color = c;
		}

		public FontColor(bool returnToDefault)
		{
			m_override = true;
			m_returnToDefault = returnToDefault;
		}

		public FontColor()
		{
			m_override = false;
		}

		public Color GetColor()
		{
			return m_color;
		}

		public bool IsReturnToDefault()
		{
			return m_returnToDefault;
		}

		public bool HasOverrideColor()
		{
			return m_override;
		}

		/// <summary>
		/// Shared no-override instance returned by colour lookups on strings that have no colour
		/// table.
		/// </summary>
		public static ProcessedLanguageData.FontColor Default => s_default;
		static ProcessedLanguageData.FontColor s_default = new ProcessedLanguageData.FontColor();
	}

	/// <summary>
	/// Serializable wrapper around a per-character font index array.
	/// </summary>
	[Serializable]
	public class FontLookup
	{
		[SerializeField]
		public int[] m_fontLookup;
	}

	[Serializable]
	public class ColorLookup
	{
		[SerializeField]
		public Color[] m_colorLookup;
	}

	/// <summary>
	/// One localized entry. It is kept either as a single ready ProcessedString (m_isSimple) or as
	/// text fragments separated by numbered placeholders. The string-wide font and colour flags
	/// decide which ProcessedString constructor builds the fast string, the fragments and the
	/// combined results.
	/// </summary>
	[Serializable]
	public class PreProcessedString
	{
		[SerializeField]
		string m_identifier;

		/// <summary>
		/// Placeholder numbers in order of appearance, with repeats kept. Entry i is filled in
		/// after fragment i. Only the placeholder path assigns this, so it is empty for simple
		/// strings.
		/// </summary>
		[SerializeField]
		int[] m_substitutionIndex = new int[0];
		[SerializeField]
		ProcessedLanguageData.ProcessedString[] m_fragments;

		[SerializeField]
		bool m_isMultiFont;
		[SerializeField]
		bool m_isMultiColor;
		/// <summary>
		/// Set only when the processed text has no '{'; the placeholder path leaves it false and
		/// relies on m_fragments.
		/// </summary>
		[SerializeField]
		bool m_isSimple;

		[SerializeField]
		ProcessedLanguageData.ProcessedString m_fastString;

		/// <summary>
		/// Largest placeholder number, or -1 when none was closed; GetProcessed needs more
		/// arguments than this value.
		/// </summary>
		[SerializeField]
		int m_maxSubstitutionIndex;

		[SerializeField]
		int m_version;
		[SerializeField]
		int m_defaultFontIndex;
		[SerializeField]
		string m_originalText;

		[SerializeField]
		int m_lineBreakStyle;

		public static ProcessedLanguageData.PreProcessedString Missing => s_missing;

		/// <summary>
		/// Stores the text as-is on one font with no colours and no placeholder parsing, so any
		/// braces stay literal characters.
		/// </summary>
		public PreProcessedString(string identifier, string initialText, int version, int defaultFont, int lineBreakStyle)
		{
			m_originalText = initialText;
			m_identifier = identifier;
			m_isSimple = true;
			m_isMultiFont = false;
			m_isMultiColor = false;
			m_lineBreakStyle = lineBreakStyle;
			m_fastString = new ProcessedLanguageData.ProcessedString(initialText, defaultFont);
			m_fastString.SetLineBreakStyle(lineBreakStyle);
			m_version = version;
			m_defaultFontIndex = defaultFont;
		}

		public string GetIdentifier() { return m_identifier; }
		public int GetVersion() { return m_version; }
		public string GetUnprocessed() { return m_fastString.GetString(); }
		public string GetOriginalText() { return m_originalText; }

		/// <summary>
		/// m_fastString is null for strings built through the placeholder path, so for them only
		/// m_lineBreakStyle changes; GetProcessed applies it to fragment characters when it
		/// combines them.
		/// </summary>
		public void SetLinebreakStyle(int linebreakStyle)
		{
			m_lineBreakStyle = linebreakStyle;
			if (m_fastString != null)
			{
				m_fastString.SetLineBreakStyle(linebreakStyle);
			}
		}
		/// <summary>
		/// Compares the sets of placeholder numbers, ignoring order and repeats: required ends as
		/// this set minus the other's, and excess as the other's set minus this one. This [0,1,1]
		/// against other [1,0] gives true, while [0] against [0,2] leaves excess {2} and gives
		/// false.
		/// </summary>
		public bool IsSubstitutionEquivalent(ProcessedLanguageData.PreProcessedString other)
		{
			HashSet<int> required = new HashSet<int>();
			HashSet<int> excess = new HashSet<int>();

			foreach (int i in m_substitutionIndex)
			{
				required.Add(i);
			}

			foreach (int i in other.m_substitutionIndex)
			{
				required.Remove(i);
				excess.Add(i);
			}

			foreach (int i in m_substitutionIndex)
			{
				excess.Remove(i);
			}

			if (required.Count == 0 && excess.Count == 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Steps run in a fixed order: glyph substitutions, then colour markers, then fallback
		/// fonts, then either a fast string or placeholder fragments. fontLookup and colorLookup
		/// stay exactly as long as text after every edit, which lets later steps index them by
		/// character position.
		/// </summary>
		public PreProcessedString(string identifier, string initialText, FontGlyphSubstitutionTable table, int version, int defaultFont, FontGroup searchFontGroup, int linebreakStyle)
		{
			m_lineBreakStyle = linebreakStyle;
			m_originalText = initialText;
			m_version = version;
			m_identifier = identifier;
			m_defaultFontIndex = defaultFont;

			List<int> fontLookup = new List<int>(initialText.Length);
			for (int i = 0; i < initialText.Length; i++)
			{
				fontLookup.Add(defaultFont);
			}

			string text = initialText;

			// Each entry replaces its leftmost occurrence until none remain, in table order, so a
			// later entry can match text produced by an earlier one. For example, a 5-character
			// token at index 3 replaced by 1 character removes five font entries at 3 and inserts
			// one with the entry's font reference.
			foreach (FontGlyphSubstitutionTable.FontGlyphSubstitution sub in table.GetAllSubstitutions())
			{
				while (text.Contains(sub.GetHumanReadable()))
				{
					int subStart = text.IndexOf(sub.GetHumanReadable());
					int subLength = sub.GetHumanReadable().Length;
					text = text.Remove(subStart, subLength);

					for (int toRemove = 0; toRemove < subLength; toRemove++)
					{
						fontLookup.RemoveAt(subStart);
					}

					text = text.Insert(subStart, sub.GetFinalText());
					for (int i = 0; i < sub.GetFinalText().Length; i++)
					{
						fontLookup.Insert(subStart, sub.GetFontReference());
					}

				}
			}

			// Colour slots are created only now, sized to the text after glyph substitution; null
			// means no marker applies yet.
			List<FontColor> colorLookup = new List<FontColor>(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				colorLookup.Add(null);
			}
			foreach (FontGlyphSubstitutionTable.FontColorSubstitution color in table.GetAllColorSubstitutions())
			{
				while (text.Contains(color.GetHumanReadable()))
				{
					int subStart = text.IndexOf(color.GetHumanReadable());
					int subLength = color.GetHumanReadable().Length;

					text = text.Remove(subStart, subLength);

					// Both tables drop the marker's entries so they stay aligned with text.
					for (int toRemove = 0; toRemove < subLength; toRemove++)
					{
						fontLookup.RemoveAt(subStart);
						colorLookup.RemoveAt(subStart);
					}

					// A colour marker is removed entirely, and its effect lands on the character
					// that followed it. A marker at the very end of the string leaves no such
					// character, so the error is logged and the marker has no effect.
					if (color.IsReturnToDefault())
					{
						if (colorLookup.Count <= subStart)
						{
							Debug.LogError("Error in string: " + initialText);
						}
						else
						{
							colorLookup[subStart] = new ProcessedLanguageData.FontColor(true);
						}
					}
					else
					{
						if (colorLookup.Count <= subStart)
						{
							Debug.LogError("Error in string: " + initialText);
						}
						else
						{
							colorLookup[subStart] = new ProcessedLanguageData.FontColor(color.GetColor());
						}
					}
				}
			}

			// Presence is checked against the group's STEAM font list. The first font in that list
			// serves as the default font for the check, whatever defaultFont is, and
			// InitDictionary is called on every font before any lookup.
			tk2dFontData[] searchFonts = searchFontGroup.GetFontList(ControllerMapSpriteType.STEAM);
			tk2dFontData defaultSearchFont = searchFonts[0];

			foreach (tk2dFontData fontData in searchFontGroup.GetFontList(ControllerMapSpriteType.STEAM))
			{
				fontData.InitDictionary();
			}

			// Only characters still on defaultFont are searched, so fonts set by glyph
			// substitution are kept. A character missing from the first font moves to the first
			// other font in list order, with index below 4 and not equal to defaultFont, that has
			// it. For example, with defaultFont 0 and the character only in fonts 2 and 3, it gets
			// font 2; if no font has it, it stays on defaultFont.
			for (int i = 0; i < text.Length; i++)
			{
				if (fontLookup[i] != defaultFont)
				{
					continue;
				}

				bool doesDefaultHaveChar = false;
				int character = text[i];
				// A font answers either through a dictionary keyed by character code or through an
				// array indexed by it; on the array path, out-of-range codes and null entries
				// count as missing.
				if (defaultSearchFont.useDictionary)
				{
					if (defaultSearchFont.charDict.ContainsKey(character))
					{
						doesDefaultHaveChar = true;
					}
				}
				else
				{
					if (character < defaultSearchFont.chars.Length && defaultSearchFont.chars[character] != null)
					{
						doesDefaultHaveChar = true;
					}
				}

				if (!doesDefaultHaveChar)
				{
					bool doesSecondaryHaveChar = false;
					int fontIndex = 0;
					foreach (tk2dFontData searchFont in searchFontGroup.GetFontList(ControllerMapSpriteType.STEAM))
					{
						if (fontIndex != defaultFont && fontIndex < 4)
						{
							if (searchFont != null)
							{
								if (searchFont.useDictionary)
								{
									if (searchFont.charDict.ContainsKey(character))
									{
										doesSecondaryHaveChar = true;
									}
								}
								else
								{
									if (character < searchFont.chars.Length && searchFont.chars[character] != null)
									{
										doesSecondaryHaveChar = true;
									}
								}
							}

							if (doesSecondaryHaveChar)
							{
								fontLookup[i] = fontIndex;
								break;
							}
						}

						fontIndex++;
					}
				}

			}


			//DONE FRAGMENTING AND DETERMINING FONT REFERENCE

			for (int i = 0; i < colorLookup.Count; i++)
			{
				// A single marker anywhere makes the whole string multi-colour.
				if (colorLookup[i] != null)
				{
					m_isMultiColor = true;
					break;
				}
			}

			// Colours carry forward: each null slot takes the last explicit colour before it, and
			// slots before the first marker get a no-override FontColor. [null, red, null, reset,
			// null] becomes [none, red, red, reset, reset], with each run sharing one instance.
			if (m_isMultiColor)
			{
				ProcessedLanguageData.FontColor defaultColor = new ProcessedLanguageData.FontColor();
				for (int i = 0; i < colorLookup.Count; i++)
				{
					if (colorLookup[i] == null)
					{
						colorLookup[i] = defaultColor;
					}
					else
					{
						defaultColor = colorLookup[i];
					}
				}
			}

			// Any character off the default font, whether from a glyph substitution or from the
			// fallback search, makes the string multi-font.
			for (int i = 0; i < fontLookup.Count; i++)
			{
				if (fontLookup[i] != m_defaultFontIndex)
				{
					m_isMultiFont = true;
				}
			}

			// Without a '{' the text is final. The two flags pick a constructor, so a single-font
			// string stores no font table and an uncoloured string stores no colour table.
			if (!text.Contains("{"))
			{
				m_isSimple = true;
				if (m_isMultiFont)
				{
					if (m_isMultiColor)
					{
						m_fastString = new ProcessedLanguageData.ProcessedString(text, fontLookup.ToArray(), colorLookup.ToArray());
					}
					else
					{
						m_fastString = new ProcessedLanguageData.ProcessedString(text, fontLookup.ToArray());
					}
				}
				else
				{
					if (m_isMultiColor)
					{
						m_fastString = new ProcessedLanguageData.ProcessedString(text, colorLookup.ToArray(), defaultFont);
					}
					else
					{
						m_fastString = new ProcessedLanguageData.ProcessedString(text, defaultFont);
					}
				}

				m_fastString.SetLineBreakStyle(linebreakStyle);
				return;
			}


			// Text outside braces is split into segments, each with matching slices of the font
			// and colour tables, and the braced numbers are collected in order. A segment closes
			// at every '{', even when it is empty, so fragment i always precedes placeholder i,
			// including at the start of the text or between adjacent placeholders.
			List<List<int>> segmentFonts = new List<List<int>>();
			List<List<FontColor>> segmentColors = new List<List<FontColor>>();
			List<string> segments = new List<string>();

			bool inSubstitution = false;
			string currentSubstitutionString = "";
			string currentSegmentText = "";
			List<int> currentSegmentFontLookup = new List<int>();
			List<ProcessedLanguageData.FontColor> currentSegmentColorLookup = new List<ProcessedLanguageData.FontColor>();

			List<int> substitutions = new List<int>();
			for (int c = 0; c < text.Length; c++)
			{
				if (!inSubstitution)
				{
					if (text[c] == '{')
					{
						segments.Add(currentSegmentText);
						segmentFonts.Add(currentSegmentFontLookup);
						segmentColors.Add(currentSegmentColorLookup);
						currentSegmentText = "";
						currentSegmentFontLookup = new List<int>();
						currentSegmentColorLookup = new List<FontColor>();
						inSubstitution = true;
						currentSubstitutionString = "";
					}
					else
					{
						currentSegmentText += text[c];
						currentSegmentFontLookup.Add(fontLookup[c]);
						currentSegmentColorLookup.Add(colorLookup[c]);
					}
				}
				else
				{
					// Convert.ToInt32 throws FormatException for empty or non-numeric content such
					// as {}. A '{' that is never closed swallows the rest of the text and records
					// no index.
					if (text[c] == '}')
					{
						int substitution = Convert.ToInt32(currentSubstitutionString);
						inSubstitution = false;
						substitutions.Add(substitution);
					}
					else
					{
						currentSubstitutionString += text[c];
					}
				}
			}

			// A trailing segment is kept only when non-empty. "Score: {0} pts" gives fragments
			// "Score: " and " pts" with indices [0], while "Hello {0}" gives just "Hello ".
			if (!String.IsNullOrEmpty(currentSegmentText))
			{
				segments.Add(currentSegmentText);
				segmentFonts.Add(currentSegmentFontLookup);
				segmentColors.Add(currentSegmentColorLookup);
			}

			m_substitutionIndex = substitutions.ToArray();

			int largestSubstitutionIndex = -1;
			foreach (int i in substitutions)
			{
				largestSubstitutionIndex = Mathf.Max(largestSubstitutionIndex, i);
			}
			m_maxSubstitutionIndex = largestSubstitutionIndex;

			int currentSegment = 0;
			m_fragments = new ProcessedLanguageData.ProcessedString[segments.Count];
			// Fragments use the string-wide flags, so in a multi-font string every fragment gets a
			// font table even if its own characters all use the default font.
			foreach (string segment in segments)
			{
				if (m_isMultiFont)
				{
					if (m_isMultiColor)
					{
						ProcessedLanguageData.ProcessedString newSegment = new ProcessedLanguageData.ProcessedString(segment, segmentFonts[currentSegment].ToArray(), segmentColors[currentSegment].ToArray());
						m_fragments[currentSegment] = newSegment;
					}
					else
					{
						ProcessedLanguageData.ProcessedString newSegment = new ProcessedLanguageData.ProcessedString(segment, segmentFonts[currentSegment].ToArray());
						m_fragments[currentSegment] = newSegment;
					}
				}
				else
				{
					if (m_isMultiColor)
					{
						ProcessedLanguageData.ProcessedString newSegment = new ProcessedLanguageData.ProcessedString(segment, segmentColors[currentSegment].ToArray(), m_defaultFontIndex);
						m_fragments[currentSegment] = newSegment;
					}
					else
					{
						ProcessedLanguageData.ProcessedString newSegment = new ProcessedLanguageData.ProcessedString(segment, m_defaultFontIndex);
						m_fragments[currentSegment] = newSegment;
					}
				}
				currentSegment++;
			}
		}

		/// <summary>
		/// Placeholder templates return FormatError here rather than their unfilled fragments.
		/// </summary>
		public ProcessedLanguageData.ProcessedString GetProcessed()
		{
			if (m_isSimple)
			{
				return m_fastString;
			}
			else
			{
				return ProcessedLanguageData.ProcessedLanguage.FormatError;
			}
		}

		/// <summary>
		/// Returns the pieces without filling placeholders; a simple string comes back in a new
		/// one-element array on each call.
		/// </summary>
		public ProcessedLanguageData.ProcessedString[] GetProcessedStringFragments()
		{
			if (m_isSimple)
			{
				return new ProcessedLanguageData.ProcessedString[] { m_fastString };
			}
			else
			{
				return m_fragments;
			}
		}

		int GetFontRefInternal(int segment, int index)
		{
			if (!m_isMultiFont)
			{
				return m_defaultFontIndex;
			}
			return m_fragments[segment].GetFontLookup(index);
		}

		ProcessedLanguageData.FontColor GetColorRefInternal(int segment, int index)
		{
			if (!m_isMultiColor)
			{
				return ProcessedLanguageData.FontColor.Default;
			}
			return m_fragments[segment].GetColorLookup(index);
		}

		/// <summary>
		/// Fills placeholder n with substitutions[n]; simple strings return their fast string and
		/// ignore the arguments. Too few arguments returns FormatError, for example max index 1
		/// with one argument. "Score: {0} pts" with the argument "42" gives "Score: 42 pts".
		/// </summary>
		public ProcessedLanguageData.ProcessedString GetProcessed(params ProcessedLanguageData.ProcessedString[] substitutions)
		{
			if (m_isSimple)
			{
				return m_fastString;
			}

			if (m_maxSubstitutionIndex >= substitutions.Length)
			{
				return ProcessedLanguageData.ProcessedLanguage.FormatError;
			}

			
			// Local copies, so a call never changes the template's flags.
			bool isMultiFont = m_isMultiFont;
			bool isMultiColor = m_isMultiColor;

			// An argument with a different default font forces per-character fonts.
			// ProcessedStrings built with a font table report default font 0.
			if (!m_isMultiFont)
			{
				foreach (ProcessedLanguageData.ProcessedString substitution in substitutions)
				{
					if (substitution.IsMultiFont() || substitution.GetDefaultFontIndex() != m_defaultFontIndex)
					{
						isMultiFont = true;
						break;
					}
				}
			}
			if (!m_isMultiColor)
			{
				foreach (ProcessedLanguageData.ProcessedString substitution in substitutions)
				{
					if (substitution.IsMultiColor())
					{
						isMultiColor = true;
						break;
					}
				}
			}

			if (isMultiFont || isMultiColor)
			{
				StringBuilder sb = new StringBuilder();

				// The text is built first so its final length can size the per-character tables.
				for (int i = 0; i < m_fragments.Length; i++)
				{
					sb.Append(m_fragments[i].GetString());
					if (i < m_substitutionIndex.Length)
					{
						string substitutionString = substitutions[m_substitutionIndex[i]].GetString();
						sb.Append(substitutionString);
					}
				}

				int newStringLength = sb.Length;
				int[] newFontLookups = new int[newStringLength];
				ProcessedLanguageData.FontColor[] newColorLookups = new FontColor[newStringLength];
				int[] newLinebreakStyles = new int[newStringLength];

				// Walks the same order as the text so currentIndex stays aligned. Template
				// characters take the template's font, colour and m_lineBreakStyle, and argument
				// characters take the argument's own values.
				int currentIndex = 0;
				for (int i = 0; i < m_fragments.Length; i++)
				{
					for (int j = 0; j < m_fragments[i].GetString().Length; j++)
					{
						newFontLookups[currentIndex] = GetFontRefInternal(i, j);
						newColorLookups[currentIndex] = GetColorRefInternal(i, j);
						newLinebreakStyles[currentIndex] = m_lineBreakStyle;
						currentIndex++;
					}
					if (i < m_substitutionIndex.Length)
					{
						string substitutionString = substitutions[m_substitutionIndex[i]].GetString();

						for (int j = 0; j < substitutionString.Length; j++)
						{
							newFontLookups[currentIndex] = substitutions[m_substitutionIndex[i]].GetFontLookup(j);
							newColorLookups[currentIndex] = substitutions[m_substitutionIndex[i]].GetColorLookup(j);
							newLinebreakStyles[currentIndex] = substitutions[m_substitutionIndex[i]].GetLineBreakStyle(j);
							currentIndex++;
						}
					}
				}

				if (isMultiColor && isMultiFont)
				{
					ProcessedLanguageData.ProcessedString combinedReturn = new ProcessedLanguageData.ProcessedString(sb.ToString(), newFontLookups, newColorLookups);
					combinedReturn.SetLineBreakStyle(newLinebreakStyles);
					return combinedReturn;
				}
				else if (isMultiColor)
				{
					ProcessedLanguageData.ProcessedString combinedReturn = new ProcessedLanguageData.ProcessedString(sb.ToString(), newColorLookups, m_defaultFontIndex);
					combinedReturn.SetLineBreakStyle(newLinebreakStyles);
					return combinedReturn;
				}
				else
				{
					ProcessedLanguageData.ProcessedString combinedReturn = new ProcessedLanguageData.ProcessedString(sb.ToString(), newFontLookups);
					combinedReturn.SetLineBreakStyle(newLinebreakStyles);

					return combinedReturn;
				}
			}
			else
			{
				// All characters share m_defaultFontIndex and the template's single style, so any
				// line break styles on the arguments are dropped.
				StringBuilder sb = new StringBuilder();

				for (int i = 0; i < m_fragments.Length; i++)
				{
					sb.Append(m_fragments[i].GetString());
					if (i < m_substitutionIndex.Length)
					{
						string substitutionString = substitutions[m_substitutionIndex[i]].GetString();
						sb.Append(substitutionString);
					}
				}

				ProcessedLanguageData.ProcessedString combinedReturn = new ProcessedLanguageData.ProcessedString(sb.ToString(), m_defaultFontIndex);
				combinedReturn.SetLineBreakStyle(m_lineBreakStyle);

				return combinedReturn;
			}
		}

		static ProcessedLanguageData.PreProcessedString s_missing = new ProcessedLanguageData.PreProcessedString("misc_missing", "***MISSING***", -1, 0, 0);
	}

	/// <summary>
	/// Text ready to draw, with an uppercase copy and optional per-character fonts, colours and
	/// line break styles. Each table is read only when its flag is set; otherwise every index gets
	/// the default font, FontColor.Default or the single style.
	/// </summary>
	[Serializable]
	public class ProcessedString
	{
		[SerializeField]
		string m_text;
		[SerializeField]
		string m_textUpper;
		/// <summary>
		/// Read only when m_isMultiFont; the constructors that set it leave m_defaultFontIndex at
		/// 0.
		/// </summary>
		[SerializeField]
		int[] m_fontLoopup;
		/// <summary>
		/// Used when m_isMultiLineBreakStyle is set; otherwise GetLineBreakStyle returns
		/// m_linebreakRuleStyle for every index.
		/// </summary>
		[SerializeField]
		int[] m_lineBreakStyle;
		[SerializeField]
		bool m_isMultiFont;
		[SerializeField]
		bool m_isMultiColor;
		[SerializeField]
		bool m_isMultiLineBreakStyle;
		[SerializeField]
		ProcessedLanguageData.FontColor[] m_colors;

		[SerializeField]
		int m_defaultFontIndex;
		[SerializeField]
		int m_linebreakRuleStyle;

		/// <summary>
		/// Counts text replacements so holders can compare GetInternalVersion to notice new text;
		/// without SerializeField, Unity does not save it.
		/// </summary>
		long m_internalVersion;

		/// <summary>
		/// Static, so one group serves every ProcessedString.
		/// </summary>
		static FontGroup m_referenceFontGroup;

		public static void SetReferenceFontGroup(FontGroup fg)
		{
			m_referenceFontGroup = fg;
		}

		public static FontGroup GetReferenceFontGroup()
		{
			return m_referenceFontGroup;
		}

		public static ProcessedLanguageData.ProcessedString Empty => s_empty;

		public long GetInternalVersion()
		{
			return m_internalVersion;
		}

		public void SetLineBreakStyle(int lineBreakStyle)
		{
			m_linebreakRuleStyle = lineBreakStyle;
		}

		/// <summary>
		/// The array is stored as given and must cover every index that is read.
		/// </summary>
		public void SetLineBreakStyle(int[] lineBreakStyle)
		{
			m_isMultiLineBreakStyle = true;
			m_lineBreakStyle = lineBreakStyle;
		}

		public int GetLineBreakStyle(int i)
		{
			if (m_isMultiLineBreakStyle)
			{
				return m_lineBreakStyle[i];
			}

			return m_linebreakRuleStyle;
		}

		/// <summary>
		/// Gives each character the first font in list order that uses a dictionary containing it.
		/// Fonts without a dictionary are skipped, and characters found nowhere stay on 0. The
		/// string is marked multi-font even if every character ends on font 0.
		/// </summary>
		public ProcessedString(string inputString)
		{
			if (m_referenceFontGroup == null)
			{
				Debug.LogError("[LANGUAGE] Reference font group is not set - cannot search fonts!");
			}

			m_isMultiFont = true;
			m_isMultiColor = false;
			m_isMultiLineBreakStyle = false;

			m_text = inputString;
			m_textUpper = inputString.ToUpper();
			m_defaultFontIndex = 0;
			m_fontLoopup = new int[m_text.Length];

			tk2dFontData[] allFonts = m_referenceFontGroup.GetFontList(ControllerMapSpriteType.STEAM);

			foreach (tk2dFontData font in allFonts)
			{
				if (font.useDictionary)
				{
					font.InitDictionary();
				}
			}

			for (int i = 0; i < m_text.Length; i++)
			{
				int usedFont = -1;
				int currentFont = 0;
				foreach (tk2dFontData font in allFonts)
				{
					if (font.useDictionary && font.charDict.ContainsKey(m_text[i]))
					{
						usedFont = currentFont;
						break;
					}
					currentFont++;
				}

				if (usedFont != -1)
				{
					m_fontLoopup[i] = usedFont;
				}
			}
		}

		/// <summary>
		/// Single-font, uncoloured form with no font search.
		/// </summary>
		public ProcessedString(string inputString, int defaultFontIndex)
		{
			m_isMultiFont = false;
			m_isMultiColor = false;
			m_isMultiLineBreakStyle = false;
			m_text = inputString;
			m_textUpper = inputString.ToUpper();
			m_defaultFontIndex = defaultFontIndex;
		}

		public ProcessedString(string inputString, ProcessedLanguageData.FontColor[] colors, int defaultFontIndex)
		{
			m_isMultiFont = false;
			m_isMultiColor = true;
			m_isMultiLineBreakStyle = false;
			m_text = inputString;
			m_textUpper = inputString.ToUpper();
			m_colors = colors;
			m_defaultFontIndex = defaultFontIndex;
		}

		public ProcessedString(string inputString, int[] fontLookup)
		{
			m_isMultiFont = true;
			m_isMultiColor = false;
			m_isMultiLineBreakStyle = false;
			m_text = inputString;
			m_textUpper = inputString.ToUpper();
			m_fontLoopup = fontLookup;
		}

		public ProcessedString(string inputString, int[] fontLookup, ProcessedLanguageData.FontColor[] colors)
		{
			m_isMultiFont = true;
			m_isMultiColor = true;
			m_isMultiLineBreakStyle = false;
			m_text = inputString;
			m_textUpper = inputString.ToUpper();
			m_fontLoopup = fontLookup;
			m_colors = colors;
		}

		/// <summary>
		/// Only strings without font or colour tables change, because such tables are sized to the
		/// old text; other strings are left untouched.
		/// </summary>
		public void ReplaceTextSimpleOnly(string newText)
		{
			if (!m_isMultiColor && !m_isMultiFont)
			{
				m_text = newText;
				m_textUpper = newText.ToUpper();
				m_internalVersion++;
			}
		}

		public string GetString()
		{
			return m_text;
		}

		public int GetLength()
		{
			return m_text.Length;
		}

		public char GetCharacterSimple(int index)
		{
			return m_text[index];
		}

		public char GetCharacterSimpleUpper(int index)
		{
			return m_textUpper[index];
		}

		public int GetFontLookup(int index)
		{
			if (m_isMultiFont)
			{
				return m_fontLoopup[index];
			}
			else
			{
				return m_defaultFontIndex;
			}
		}

		public int GetDefaultFontIndex()
		{
			return m_defaultFontIndex;
		}

		public ProcessedLanguageData.FontColor GetColorLookup(int index)
		{
			if (m_isMultiColor)
			{
				return m_colors[index];
			}
			else
			{
				return ProcessedLanguageData.FontColor.Default;
			}
		}

		public bool IsMultiFont()
		{
			return m_isMultiFont;
		}

		public bool IsMultiColor()
		{
			return m_isMultiColor;
		}

		/// <summary>
		/// Reads the character together with its font and colour, falling back to the default font
		/// and FontColor.Default when the matching table is absent.
		/// </summary>
		public char GetCharacter(int index, out int fontLookup, out ProcessedLanguageData.FontColor color)
		{
			if (m_isMultiFont)
			{
				fontLookup = m_fontLoopup[index];
			}
			else
			{
				fontLookup = m_defaultFontIndex;
			}

			if (m_isMultiColor)
			{
				color = m_colors[index];
			}
			else
			{
				color = ProcessedLanguageData.FontColor.Default;
			}

			return m_text[index];
		}

		/// <summary>
		/// Same as GetCharacter, but reads the uppercase copy.
		/// </summary>
		public char GetCharacterUpper(int index, out int fontLookup, out ProcessedLanguageData.FontColor color)
		{
			if (m_isMultiFont)
			{
				fontLookup = m_fontLoopup[index];
			}
			else
			{
				fontLookup = m_defaultFontIndex;
			}

			if (m_isMultiColor)
			{
				color = m_colors[index];
			}
			else
			{
				color = ProcessedLanguageData.FontColor.Default;
			}

			return m_textUpper[index];
		}

		static ProcessedLanguageData.ProcessedString s_empty = new ProcessedLanguageData.ProcessedString(string.Empty, 0);
	}

	/// <summary>
	/// Searched linearly by token; GetLanguageCreate grows it by copying into a new array.
	/// </summary>
	[SerializeField]
	ProcessedLanguageData.ProcessedLanguage[] m_allLanguages;

	/// <summary>
	/// Optional. When set, AddToCatalogue makes it the static reference font group, so the latest
	/// such call decides which group is used.
	/// </summary>
	[SerializeField]
	FontGroup m_fontGroup;

	public override string GetIdentifierName()
	{
		return m_identifierName;
	}

	/// <summary>
	/// The font group is set before registration, so single-argument ProcessedStrings built from
	/// here on can search it.
	/// </summary>
	public override void AddToCatalogue()
	{
		if (m_fontGroup != null)
		{
			ProcessedLanguageData.ProcessedString.SetReferenceFontGroup(m_fontGroup);
		}
		
		JalreFen.Singleton<LanguageCatalogue>.Instance.AddLanguageData(this);
	}

	/// <summary>
	/// Exact, case-sensitive match that returns the first hit, or null if no language has the
	/// token.
	/// </summary>
	public ProcessedLanguage GetLanguage(string languageToken)
	{
		foreach (ProcessedLanguage lang in m_allLanguages)
		{
			if (lang.GetLanguageToken() == languageToken)
			{
				return lang;
			}
		}
		return null;
	}

/// <summary>
/// When the token is missing, this appends a language with no strings, replaces m_allLanguages with
/// the longer copy, and returns the new entry, which GetLanguage now finds at the end.
/// </summary>
public ProcessedLanguage GetLanguageCreate(string languageToken)
	{
		foreach (ProcessedLanguage lang in m_allLanguages)
		{
			if (lang.GetLanguageToken() == languageToken)
			{
				return lang;
			}
		}

		ProcessedLanguage newLanguage = new ProcessedLanguage(languageToken);

		List<ProcessedLanguage> theList = new List<ProcessedLanguage>();
		theList.AddRange(m_allLanguages);
		theList.Add(newLanguage);

		m_allLanguages = theList.ToArray();

		return GetLanguage(languageToken);
	}
}
