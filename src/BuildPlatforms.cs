using UnityEngine;

/// <summary>
/// Asset for one build platform: the individual builds made for it.
/// </summary>
[CreateAssetMenu(menuName = "GarvoFen/Build Platform")]
public class BuildPlatforms : ScriptableObject
{
    [SerializeField]
    public BuildPlatformSubBuild[] m_subBuilds;
}
