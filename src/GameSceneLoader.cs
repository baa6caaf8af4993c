/*
 * Runs scene loads one at a time behind a loading indicator and frees memory before and after each
 * one. LoadToScene and LoadSceneAdditive each start a coroutine that waits out any load in
 * progress and sets the shared m_isLoadingLevel flag. That coroutine then unloads unused assets
 * and collects garbage, runs LoadLevelBase as a nested coroutine for the scene switch itself,
 * invokes the caller's callback and clears the flag. Only the single-scene path waits for the
 * indicator to fade and raises the start and finish events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSceneLoader : JalreFen.Singleton<GameSceneLoader>
{
    [SerializeField] private LoadingIndicator m_loadingIndicator;

    public event Action OnLevelLoadStart;
    public event Action OnLevelLoadFinish;
    private bool m_isFirstLevelLoaded;
    private bool m_isLoadingLevel;

    private string m_currentlyLoadedScene;
    
    public void LoadToScene(string sceneToLoad, Action onComplete = null)
    {
        StartCoroutine(LoadLevel(sceneToLoad, onComplete, 0));
    }

    public void LoadSceneAdditive(string sceneToLoad, Action onComplete)
    {
        StartCoroutine(LoadLevelAdditive(sceneToLoad, onComplete));
    }

    private IEnumerator LoadLevelBase(string levelName, bool additive)
    {
        m_loadingIndicator.SetLoading();

        // Empties the texture pool and all object pools before the scene switch.
        JalreFen.Singleton<JalreFen.TexturePool>.Instance.ClearTextures();
        Resources.UnloadUnusedAssets();
        GC.Collect();

        JalreFen.Singleton<PoolManager>.Instance.ClearAllPools();

        // Real-time waits are unaffected by Time.timeScale, so these delays still elapse while the
        // game is paused.
        yield return new WaitForSecondsRealtime(0.5f);

        m_currentlyLoadedScene = levelName;

        AsyncOperation aso = SceneManager.LoadSceneAsync(levelName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        aso.allowSceneActivation = true;

        while (aso != null && !aso.isDone)
        {
            yield return null;
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();

        m_loadingIndicator.DoneLoading();
    }

    private IEnumerator LoadLevel(string levelName, Action function, float preDelay)
    {
        m_loadingIndicator.SetLoading();

        // Works as a lock: a second request waits here each frame until the running one clears the
        // flag at its end.
        while (m_isLoadingLevel)
        {
            yield return null;
        }

        m_isLoadingLevel = true;

        if (OnLevelLoadStart != null)
        {
            OnLevelLoadStart();
        }

        while (!m_loadingIndicator.IsFullyFaded())
        {
            yield return null;
        }
        
        yield return new WaitForSecondsRealtime(0.25f);

        yield return Resources.UnloadUnusedAssets();
        yield return null;
        GC.Collect();
        yield return new WaitForSecondsRealtime(preDelay);

        // The fixed waits on this path add up to one second (0.25, then 0.5 inside LoadLevelBase,
        // then 0.25), plus preDelay, which LoadToScene passes as 0.
        yield return StartCoroutine(LoadLevelBase(levelName, false));

        yield return new WaitForSecondsRealtime(0.25f);

        // The caller's callback runs before the OnLevelLoadFinish subscribers.
        if (function != null)
        {
            function();
        }

        if (OnLevelLoadFinish != null)
        {
            OnLevelLoadFinish();
        }

        m_isLoadingLevel = false;

        m_loadingIndicator.DoneLoading();
    }

    private IEnumerator LoadLevelAdditive(string levelName, Action function)
    {
        m_loadingIndicator.SetLoading();

        while (m_isLoadingLevel)
        {
            yield return null;
        }

        m_isLoadingLevel = true;

        // Nothing here waits for a fade. The fixed waits total 1.25 seconds (0.25 + 0.25 + 0.5
        // inside LoadLevelBase + 0.25).
        yield return new WaitForSecondsRealtime(0.25f);

        yield return Resources.UnloadUnusedAssets();
        yield return null;
        GC.Collect();
        yield return new WaitForSecondsRealtime(0.25f);

        yield return StartCoroutine(LoadLevelBase(levelName, true));

        yield return new WaitForSecondsRealtime(0.25f);

        if (function != null)
        {
            function();
        }

        m_isLoadingLevel = false;

        m_loadingIndicator.DoneLoading();
    }
}
