/*
 * On Awake, if no active GameObject has the configured name, loads the configured scene
 * non-additively, which replaces the scenes that are open.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GarvoFen
{
    public class StartFromCorrectScene : MonoBehaviour
    {
        [SerializeField]
        private string m_prefabToLookFor = "SystemPrefab";

        [SerializeField]
        private string m_sceneToLoad = "InitialLoad";

        private void Awake()
        {
            if(GameObject.Find(m_prefabToLookFor) == null)
            {
                SceneManager.LoadScene(m_sceneToLoad);
            }
        }
    }
}
