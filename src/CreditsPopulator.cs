/*
 * Start lays out every line once, top-down from y 0, under the scroll node. Headings and names
 * each create a line and move y down by their height, while spaces only move y. The summed height
 * becomes m_totalHeight. Update then raises the scroll node each frame until it is past that
 * height plus m_endHeight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the credits roll from its chunks and scrolls it up; it is done once the last line has
/// passed m_endHeight.
/// </summary>
public class CreditsPopulator : MonoBehaviour
{
    public enum CreditsItemType
    {
        Heading,
        Name,
        Space
    }

    [Serializable]
    public class CreditsItem
    {
        public CreditsItemType m_type;
        public string m_text;
        /// <summary>
        /// When set, m_text is a named text key rather than the text itself.
        /// </summary>
        public bool m_isNamedText;
        public string[] m_onlyWithBuildFlags = new string[0];
    }

    [SerializeField]
    private CreditsChunk[] m_chunks;
    [SerializeField]
    private Transform m_scrollNode;
    [SerializeField]
    private GameObject m_headingPrefab;
    [SerializeField]
    private GameObject m_namePrefab;
    [SerializeField]
    private float m_headingHeight = 80f;
    [SerializeField]
    private float m_nameHeight = 50f;
    [SerializeField]
    private float m_spaceHeight = 60f;
    [SerializeField]
    private float m_scrollSpeed = 60f;
    [SerializeField]
    private float m_endHeight = 1200f;

    private float m_totalHeight;
    private bool m_isDone;

    /// <summary>
    /// Example: a heading, a space and two names give y of 0, -80, -140 and -190, so the total is
    /// 240. A scroll node starting at local y 0 at speed 60 finishes after (240 + 1200) / 60 = 24
    /// seconds.
    /// </summary>
    private void Start()
    {
        float y = 0f;
        foreach (CreditsChunk chunk in m_chunks)
        {
            // A chunk whose build flags do not match gives null and is left out.
            List<CreditsItem> items = chunk.GetItems();
            if (items == null)
            {
                continue;
            }
            foreach (CreditsItem item in items)
            {
                switch (item.m_type)
                {
                    case CreditsItemType.Heading:
                        CreateLine(m_headingPrefab, item, y);
                        y -= m_headingHeight;
                        break;
                    case CreditsItemType.Name:
                        CreateLine(m_namePrefab, item, y);
                        y -= m_nameHeight;
                        break;
                    case CreditsItemType.Space:
                        y -= m_spaceHeight;
                        break;
                }
            }
        }
        // The total includes trailing spaces, since every item lowers y whether or not it makes a
        // line.
        m_totalHeight = -y;
    }

    private void CreateLine(GameObject prefab, CreditsItem item, float y)
    {
        GameObject go = Instantiate(prefab);
        go.transform.SetParent(m_scrollNode, false);
        // Each line sits at the running y before its own height is taken off, so later items sit
        // lower.
        go.transform.localPosition = new Vector3(0f, y, 0f);
        TextSetter ts = go.GetComponentInChildren<TextSetter>();
        if (item.m_isNamedText)
        {
            // A named text key goes through the language lookup, while plain text is wrapped as a
            // processed string as it stands.
            ts.SetTextFromLanguageString(item.m_text);
        }
        else
        {
            ts.SetText(new ProcessedLanguageData.ProcessedString(item.m_text, 0));
        }
    }

    private void Update()
    {
        if (m_isDone)
        {
            // Once done, scrolling stops and the roll stays where it ended.
            return;
        }
        Vector3 pos = m_scrollNode.localPosition;
        pos.y += m_scrollSpeed * Time.deltaTime;
        m_scrollNode.localPosition = pos;
        // The node's local y is compared with the full content height, so the last line must
        // travel m_endHeight beyond the top of the roll.
        if (pos.y > m_totalHeight + m_endHeight)
        {
            m_isDone = true;
        }
    }

    public bool IsDone()
    {
        return m_isDone;
    }
}
