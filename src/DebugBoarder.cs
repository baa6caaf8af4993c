/*
 * Stores a boarder prefab and a spawn transform set in the Inspector; no code here reads them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugBoarder : MonoBehaviour
{
    [SerializeField]
    private GameObject m_boarderPrefab;

    [SerializeField]
    private Transform m_spawnPosition;
}
