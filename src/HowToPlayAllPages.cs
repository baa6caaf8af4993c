/*
 * Asset listing the how-to-play content as ordered categories, each with a name key, its pages,
 * and whether a group header row is shown.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/How To Play All Pages")]
public class HowToPlayAllPages : ScriptableObject
{
    [Serializable]
    public class CategoryHeading
    {
        [SerializeField][NamedText]
        public string m_categoryName;
        [SerializeField]
        public HowToPlayInfoSection[] m_allPages;
        [SerializeField]
        public bool m_hasHeader;
    }

    [SerializeField]
    public CategoryHeading[] m_allCategories;
}
