/*
 * Drives the system loader with engine frames to check its load order. One test registers a system
 * before the bundle manager it depends on and checks it still completes after it. The other has a
 * pooling system that spreads its copies over several frames, and checks that the loader is not
 * complete until the copies are made. Each test resets the shared host first and ends by requiring
 * that no frame raised an exception.
 */
using System.Collections.Generic;
using GarvoFen;
using UnityEngine;
using Xunit;

/// <summary>
/// The xUnit collection keeps these tests from running in parallel with the other engine tests,
/// which share the engine loop and its singletons.
/// </summary>
[Collection("engine")]
public class BootTests
{
    [Fact]
    public void SystemLoaderLoadsEachSystemAfterItsDependencies()
    {
        Host.Reset();
        SystemLoadableLoadSceneAdditive scenes = null;
        AssetBundleManager bundles = null;
        EngineLoop.LoadObjects(() =>
        {
            Host.Add<SystemLoader>("SystemPrefab");
            // Registered first, but it depends on the asset bundle manager, so it loads second.
            scenes = Host.Add<SystemLoadableLoadSceneAdditive>("Scenes").Set("m_sceneListToLoad", new string[0]);
            bundles = Host.Add<AssetBundleManager>("Bundles")
                .Set("m_platformSpecificBuiltIns", new AssetBundleManager.PlatformConfiguration[0]);
        });

        Assert.False(SystemLoader.Instance.IsLoadComplete());
        // One frame is enough for the bundle manager, which depends on nothing here, while the
        // scenes system is still waiting on it.
        EngineLoop.Frame();
        Assert.True(bundles.IsLoadComplete());
        Assert.False(scenes.IsLoadComplete());
        Assert.True(EngineLoop.RunUntil(() => SystemLoader.Instance.IsLoadComplete(), 10));
        Assert.True(scenes.IsLoadComplete());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PoolingSystemFinishesOverSeveralFramesBeforeTheLoaderCompletes()
    {
        Host.Reset();
        GameObject effect = EngineLoop.NewPrefab("Effect");
        AutoPoolMulti pool = null;
        EngineLoop.LoadObjects(() =>
        {
            GameObject systemPrefab = new GameObject("SystemPrefab");
            systemPrefab.AddComponent<SystemLoader>();
            systemPrefab.AddComponent<PoolManager>();
            // Copies are made over frames, a frame's pause after every 20.
            pool = systemPrefab.AddComponent<AutoPoolMulti>()
                .Set("m_prefabToPool", new[] { effect }).Set("m_numberToPool", 45).Set("m_asLoadableSystem", true);
        });

        // With 45 copies made 20 at a time, there are three batches (20, 20, 5) with a frame's
        // pause between them, so two frames cannot finish the pool.
        EngineLoop.Frames(2);
        Assert.False(pool.IsLoadComplete());
        Assert.False(SystemLoader.Instance.IsLoadComplete());
        Assert.True(EngineLoop.RunUntil(() => SystemLoader.Instance.IsLoadComplete(), 5));
        Assert.Equal(45, PoolManager.Instance.GetPoolCount(effect));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
