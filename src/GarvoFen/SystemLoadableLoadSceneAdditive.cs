/*
 * Registers itself with the system loader on Awake and declares the asset bundle manager as its
 * dependency. When told to start, it loads each listed scene additively, one after another, and
 * reports completion only after the last one finishes.
 */
using UnityEngine;
using JalreFen;
using System.Collections;

namespace GarvoFen
{
    public class SystemLoadableLoadSceneAdditive : MonoBehaviour , LoadableSystem
    {
        [SerializeField]
        private string[] m_sceneListToLoad;

        private bool m_isComplete = false;

        public void ContinueLoad()
        {
            //Intentionally left blank
        }

        private void Awake()
        {
            SystemLoader.Instance.RegisterLoadableSystem(this);

        }

        public LoadableSystem[] GetDependencies()
        {
            return new LoadableSystem[] { AssetBundleManager.Instance };
        }

        public string GetName()
        {
            return "SceneAdditiveLoad";
        }

        public bool IsLoadComplete()
        {
            return m_isComplete;
        }

        public void StartLoad()
        {
            StartCoroutine(LoadAll());
        }

        private IEnumerator LoadAll()
        {
            foreach(string s in m_sceneListToLoad)
            {
                bool isLoaded = false;
                GameSceneLoader.Instance.LoadSceneAdditive(s, () => isLoaded = true);
                // Polls once per frame until the loader's callback fires, so scenes load strictly
                // in list order, and a callback that never fires leaves the load incomplete.
                while(!isLoaded)
                {
                    yield return null;
                }
            }

            m_isComplete = true;
        }
    }
}
