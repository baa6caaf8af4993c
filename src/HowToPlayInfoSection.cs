using System;
using UnityEngine;

/// <summary>
/// One page of the how-to-play guide: its title, the reference other screens jump to it by, and
/// the items shown on it in order.
/// </summary>
[CreateAssetMenu(menuName = "Space Crew/How To Play Info Section")]
public class HowToPlayInfoSection : ScriptableObject
{
    public enum ItemType
    {
        Title,
        Paragraph,
        BulletPoint,
        IconPoint,
        Image,
        LinkButton
    }

    [Serializable]
    public class InfoItem
    {
        public ItemType m_itemType;
        [NamedText]
        public string m_text;
        /// <summary>
        /// For images.
        /// </summary>
        public HowToPlayImageRefSet m_image;
        /// <summary>
        /// For icon points.
        /// </summary>
        public string m_iconSpriteName;
        /// <summary>
        /// For link buttons: the m_jumpToReference of the page to go to.
        /// </summary>
        public string m_linkReference;
    }

    [NamedText]
    public string m_titleText;

    public string m_jumpToReference;

    public InfoItem[] m_allItems;
}
