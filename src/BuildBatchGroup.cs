/*
 * Asset listing the BuildPlatforms entries grouped under one build batch.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "GarvoFen/Build Batch")]
public class BuildBatchGroup : ScriptableObject {

	[SerializeField]
	public BuildPlatforms[] m_toBuild;

}
