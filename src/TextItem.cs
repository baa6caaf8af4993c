/*
 * Serializable record of a keyed text value with metadata and flags, whose value is normalised
 * before saving.
 */
using UnityEngine;

[System.Serializable]
public class TextItem
{
    public string key;
    public string value;
    public string tag;
    public string notes;
    public string group;

    public int version;

    public bool dirty;
    public bool keyLocked;
    public bool isDuplicate;

    public void CleanUpFormattingBeforeSave()
    {
        // Turns the two-character sequence backslash-n into a real newline; value must not be
        // null, or Replace throws.
        value = value.Replace("\\n", "\n");

        //replace back-quote with normal quote, editor UI doesn't like back-quotes...
        char quote = '\'';
        char backQuote = '‘'; //8216
        char forwardQuote = '’'; //8217
        
        value = value.Replace(backQuote, quote);
        value = value.Replace(forwardQuote, quote);
    }
}
