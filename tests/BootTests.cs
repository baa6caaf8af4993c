using System.Collections.Generic;
using GarvoFen;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class BootTests
{
    [Fact]
    public void SystemLoaderLoadsEachSystemAfterItsDependencies()
    {
        Scene.Reset();
        SystemLoadableLoadSceneAdditive scenes = null;
        AssetBundleManager bundles = null;
        EngineLoop.LoadObjects(() =>
        {
            Scene.Add<SystemLoader>("SystemPrefab");
            // Registered first, but it depends on the asset bundle manager, so it loads second.
            scenes = Scene.Add<SystemLoadableLoadSceneAdditive>("Scenes").Set("m_sceneListToLoad", new string[0]);
            bundles = Scene.Add<AssetBundleManager>("Bundles")
                .Set("m_platformSpecificBuiltIns", new AssetBundleManager.PlatformConfiguration[0]);
        });

        Assert.False(SystemLoader.Instance.IsLoadComplete());
        EngineLoop.Frame();
        Assert.True(bundles.IsLoadComplete());
        Assert.False(scenes.IsLoadComplete());
        Assert.True(EngineLoop.RunUntil(() => SystemLoader.Instance.IsLoadComplete(), 10));
        Assert.True(scenes.IsLoadComplete());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
