/*
 * Loads a scene at Start, replacing the current scenes. On a scene load where the GameStartup
 * singleton exists, it hands over the configured mission, champion index and seed, then
 * unsubscribes.
 */
using JalreFen;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LaunchDynamicMission : MonoBehaviour {

    [SerializeField]
    private CampaignMissionData m_missionData;
    [SerializeField]
    private int m_championIndex;
    [SerializeField]
    private int m_seed;
    [SerializeField]
    private string m_sceneToLoad = "InitialLoad";

    private void Start()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene(m_sceneToLoad, LoadSceneMode.Single);
    }

    private void OnSceneLoaded(Scene sc, LoadSceneMode mode)
    {
		// Without a GameStartup instance, the handler stays subscribed and tries again on the next
		// scene load.
		if (JalreFen.Singleton<GameStartup>.Instance != null)
		{
			JalreFen.Singleton<GameStartup>.Instance.SetSkipMission(m_missionData, m_championIndex, m_seed);
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
    }
}
