using UnityEngine;

/// <summary>
/// Asset for one build platform, listed by a build batch group.
/// </summary>
[CreateAssetMenu(menuName = "GarvoFen/Build Platform")]
public class BuildPlatforms : ScriptableObject
{
}
