/*
 * Asset holding the base-language strings, with a reference to an imported spreadsheet object and
 * a category name hint. UpdateStrings swaps in a whole new string set and carries version numbers
 * forward by key. Unchanged text keeps its old version, changed text gets the old version plus
 * one, and new keys keep the version they arrive with. Keys missing from the new set are dropped.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

[CreateAssetMenu(menuName = "GarvoFen/Raw Base Language")]
public class RawLanguageData : ScriptableObject
{
    [Serializable]
    public class RawLanguageString
    {
        [SerializeField]
        public string m_categoryPath;

        [SerializeField]
        public string m_languageKey;

        [SerializeField]
        public string m_containedText;

        [SerializeField]
        public string m_notes;

        /// <summary>
        /// Version counter carried per key across updates by UpdateStrings.
        /// </summary>
        [SerializeField]
        public int m_version;

        [SerializeField]
        public bool m_doNotTranslate;
    }

    [SerializeField]
    private RawLanguageString[] m_allLanguageStrings;

    [SerializeField]
    private UnityEngine.Object m_xlsFileImport;

    [SerializeField]
    private string m_categoryNameHint;

    public UnityEngine.Object GetXlsFile()
    {
        return m_xlsFileImport;
    }

    public string GetCategoryNameHint()
    {
        return m_categoryNameHint;
    }

    public RawLanguageString[] GetAllStrings()
    {
        return m_allLanguageStrings;
    }

    /// <summary>
    /// Writes versions into the passed-in objects, then stores that same array. Example: old key at
    /// version 3 with text "A", new text "B", gives version 4 and counts as updated.
    /// </summary>
    public void UpdateStrings(RawLanguageString[] strings)
    {
        int newStrCount = 0;
        int updatedStrCount = 0;
        int sameStrCount = 0;

        foreach (RawLanguageString newString in strings)
        {
            bool gotMatch = false;
            foreach (RawLanguageString oldString in m_allLanguageStrings)
            {
                // Linear scan; the first old entry with a matching key decides and the break stops
                // the search.
                if (oldString.m_languageKey == newString.m_languageKey)
                {
                    gotMatch = true;
                    if (oldString.m_containedText != newString.m_containedText)
                    {
                        ++updatedStrCount;
                        newString.m_version = oldString.m_version + 1;
                    }
                    else
                    {
                        newString.m_version = oldString.m_version;
                        ++sameStrCount;
                    }
                    break;
                }
            }

            if (!gotMatch)
            {
                ++newStrCount;
            }
        }

        Debug.Log("Raw Language " + name + ": " + newStrCount + " new, " + updatedStrCount + " updated, " + sameStrCount + " unchanged");

        // Old entries are not merged in, so keys absent from strings no longer exist.
        m_allLanguageStrings = strings;
    }
}
