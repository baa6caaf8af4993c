/*
 * Drives enemy behaviour through the engine's frame loop and checks the outcome: wave-spawned
 * fighter wings, an asteroid belt that fills the squares around the ship and throws asteroids at
 * it, a freighter orbiting a station beside ambient traffic, and a mothership that launches wings
 * and collapses when its engine core falls. Each test builds a one-area mission through
 * MissionSetup, wiring components by field name with Set. It then loads the mission with
 * LeanMission and steps Frame, Frames or RunUntil, asserting on TargetManager, AreaManager and the
 * instruction each ship is running. The frame counts assume 60 frames to a second, as in 5 * 60 +
 * 10.
 */
using System.Collections.Generic;
using System.Linq;
using GarvoFen;
using JalreFen;
using UnityEngine;
using WingroveAudio;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel, which they need because they share the host
/// scene, the singletons and the audio event log.
/// </summary>
[Collection("engine")]
public class EnemiesTests
{
    /// <summary>
    /// The area each mission starts in; AsteroidArea changes this same object, so it has to run
    /// before the mission is built from it.
    /// </summary>
    private readonly AreaData m_startArea;

    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one: the host scene is
    /// reset, the posted audio events are cleared, and Random is seeded with 15 so spawn positions
    /// and timings repeat from run to run.
    /// </summary>
    public EnemiesTests()
    {
        Host.Reset("Mission");
        WingroveRoot.ClearLog();
        Random.InitState(15);
        m_startArea = MissionSetup.StartArea();
    }

    /// <summary>
    /// Every fighter here comes from the same MissionSetup helper with the same 10f argument; only
    /// the name differs between the prefabs.
    /// </summary>
    private static GameObject FighterPrefab(string name)
    {
        return MissionSetup.FighterPrefab(name, 10f);
    }

    /// <summary>
    /// Builds a preset holding exactly one wave whose fighters are the given prefabs in order, so
    /// Preset(fighter, fighter) is one wave of two craft, which the tests expect to arrive as a
    /// single two-ship wing.
    /// </summary>
    private static FighterSpawnerPreset Preset(params GameObject[] fighters)
    {
        return ScriptableObject.CreateInstance<FighterSpawnerPreset>().Set("m_waveSelections", new[] { new FighterSpawnerPreset.FighterSpawnerWave { m_fightersToSpawn = fighters } });
    }

    /// <summary>
    /// Polled inside RunUntil predicates to read which instruction a ship's InstructionRunner is
    /// running on the current frame.
    /// </summary>
    private static InstructionBase Current(GameObject ship)
    {
        return ship.GetComponent<InstructionRunner>().GetCurrentInstruction();
    }

    /// <summary>
    /// The wave spawner's only wave is TimerOnly with a 2 s maximum wait, and its only action is
    /// the FighterSpawner, whose own wave list is empty.
    /// </summary>
    [Fact]
    public void WaveSpawnerSendsAWingThatFindsThePlayerAttacksInFormationAndDiesWhenItsHullIsDestroyed()
    {
        GameObject fighter = FighterPrefab("Fighter");
        MissionData mission = MissionSetup.OneAreaMission(m_startArea, area =>
        {
            // The spawner holds one preset of two fighters but gets an empty m_wavesToSpawn; the
            // only thing set up to trigger it is the FighterWaveSpawner's wave below.
            FighterSpawner spawner = Host.Add<FighterSpawner>("Spawner", area).Set("m_orderedPresets", new[] { Preset(fighter, fighter) }).Set("m_wavesToSpawn", new int[0]);
            Host.Add<FighterWaveSpawner>("Waves", area).Set("m_wavesToSpawn", new[]
            {
                new FighterWaveSpawner.FighterWave { m_waitState = FighterWaveSpawner.WaveWaitState.TimerOnly, m_maxWaitTime = 2f, m_fighterSpawnActions = new[] { spawner } }
            });
        });
        ShipSystems ship = MissionSetup.LeanMission(mission);

        // After one frame the spawners report running but nothing has spawned yet, because the 2 s
        // timer has not run out.
        EngineLoop.Frame();
        Assert.True(TargetManager.Instance.GetActiveSpawnersRunning());
        Assert.Equal(0, TargetManager.Instance.GetNumActiveEnemies());
        // 180 frames is 3 s, which covers the 2 s wait with a second to spare; once the single
        // wave is spent, no spawner is running any more.
        Assert.True(EngineLoop.RunUntil(() => TargetManager.Instance.GetNumActiveEnemies() > 0, 180));
        Assert.False(TargetManager.Instance.GetActiveSpawnersRunning());

        // Two fighters in one wing in the area's hierarchy, 1200 to 1800 out, flown in from further back.
        List<TargetIdentifier> enemies = TargetManager.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam).ToList();
        Assert.Equal(2, enemies.Count);
        // Passing true asks for the spawning hierarchy the fighters are expected to sit under
        // directly; the asteroid test passes false.
        Transform areaHierarchy = AreaManager.Instance.GetCurrentSpawningHierarchy(true);
        Assert.All(enemies, e => Assert.Same(areaHierarchy, e.transform.parent));
        // The first entry in the enemy target list is expected to be the wing's lead, and both
        // fighters must share one FighterWing.
        FighterWing wing = enemies[0].GetComponent<FighterWingMember>().GetFighterWing();
        Assert.Same(wing, enemies[1].GetComponent<FighterWingMember>().GetFighterWing());
        Assert.Same(enemies[0].GetComponent<FighterWingMember>(), wing.GetLeadMember());

        // Within a few seconds they find the player ship and start the attack run in formation.
        Assert.True(EngineLoop.RunUntil(() => enemies.All(e => Current(e.gameObject) is NonPlayerShipInstructionWingFormationAttack), 300));
        // The lead's TargetFinderFighter must have picked the player ship as its best target once
        // the formation attack starts.
        Assert.Same(TargetManager.Instance.GetPlayerShip(), enemies[0].GetComponent<TargetFinderFighter>().GetBestTarget());
        Assert.Equal(FighterWing.WingFormationState.FormedAttacking, wing.GetFormationState());
        // Over the next 120 frames (2 s) the lead must end up closer to the player ship than it
        // started.
        float before = Vector3.Distance(enemies[0].transform.position, ship.transform.position);
        EngineLoop.Frames(120);
        Assert.True(Vector3.Distance(enemies[0].transform.position, ship.transform.position) < before);

        // The lead's hull is destroyed: it destroys itself, leaves the target list, and its wingman leads.
        enemies[0].GetComponent<DamageableFighterShipHull>().ForceDestroy();
        // Unity's overloaded == makes a destroyed object compare equal to null, so the list's
        // stale reference becomes null once the lead is gone.
        Assert.True(EngineLoop.RunUntil(() => enemies[0] == null, 120));
        Assert.Equal(1, TargetManager.Instance.GetNumActiveEnemies());
        // With the lead destroyed, the surviving fighter must have taken over as the wing's lead
        // member.
        Assert.Same(enemies[1].GetComponent<FighterWingMember>(), wing.GetLeadMember());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The area's own prefab with an asteroid belt: a grid holding one 300-unit cube of belt at the
    // origin, 6 asteroids to a 150-unit square, and antagonistic asteroids from 3 to a square, one a second.
    private void AsteroidArea()
    {
        // The area is captured by the prefab builder below, which ties the AreaInformation back to
        // the same start area.
        AreaData area = m_startArea;
        // The physics asteroid is nothing but a SphereCollider, so counting SphereColliders under
        // the grid counts physics asteroids.
        GameObject physicsAsteroid = EngineLoop.BuildPrefab("AsteroidPhysics", go => go.AddComponent<SphereCollider>());
        // The antagonistic asteroid gets a Rigidbody, whose velocity the test reads, and a Scale
        // child holding the single mesh filter.
        GameObject antagonistic = EngineLoop.BuildPrefab("AntagonisticAsteroid", go =>
        {
            Transform scale = new GameObject("Scale").transform;
            scale.SetParent(go.transform, false);
            go.AddComponent<AntagonisticAsteroid>().Set("m_rigidBody", go.AddComponent<Rigidbody>()).Set("m_scaleNode", scale).Set("m_meshCount", 1)
                .Set("m_meshes", new[] { new Mesh() }).Set("m_meshRenderer", new[] { scale.gameObject.AddComponent<MeshFilter>() });
        });
        // Max density 6 with the cube's density of 1 gives the 6 asteroids to a square; the equal
        // 1 s minimum and maximum timers fix the throw interval at one second.
        AsteroidBeltTypeData belt = ScriptableObject.CreateInstance<AsteroidBeltTypeData>().Set("m_asteroidPhysicsPrefab", physicsAsteroid)
            .Set("m_asteroidMeshes", new[] { new Mesh() }).Set("m_material", new[] { new Material(Shader.Find("Standard")) }).Set("m_maxDensity", 6)
            .Set("m_asteroidLodType", new[] { new AsteroidBeltTypeData.AsteroidType { m_lodIndex = new[] { 0, 0, 0 }, m_meshScaleBase = 1f, m_colliderScaleBase = 1f } })
            .Set("m_antagonisticAsteroidPrefab", antagonistic).Set("m_doAntagonisticAsteroids", true)
            .Set("m_asteroidsPerGridThresholdAntagonisticMin", 3).Set("m_asteroidsPerGridThresholdAntagonisticMax", 6)
            .Set("m_antagonisticAsteroidTimerMinAsteroids", 1f).Set("m_antagonisticAsteroidTimerMaxAsteroids", 1f);
        // Replaces the start area's prefab, so it must come before OneAreaMission reads the area.
        m_startArea.Set("m_areaPrefab", EngineLoop.BuildPrefab("AreaPrefab_Belt", go =>
        {
            AsteroidBeltGrid grid = Host.Add<AsteroidBeltGrid>("Belt", go.transform);
            AsteroidBeltArea cube = Host.Add<AsteroidBeltArea>("BeltCube", grid.transform).Set("m_extents", new Vector3(150f, 150f, 150f)).Set("m_density", 1f);
            // The spawning transform is a child of the grid, so the physics asteroids end up under
            // it, where the test counts them.
            grid.Set("m_asteroidBeltTypeData", belt).Set("m_beltAreas", new[] { cube }).Set("m_spawningTransform", Host.Add<ParentTransformSplitter>("Asteroids", grid.transform));
            go.AddComponent<AreaInformation>().Set("m_area", area).Set("m_waypoints", new List<HyperspaceWaypoint>())
                .Set("m_skyboxMaterial", new Material(Shader.Find("Skybox/Cubemap"))).Set("m_asteroidGrid", grid);
        }));
    }

    [Fact]
    public void AsteroidBeltFillsTheSquaresAroundTheShipAndThrowsAsteroidsAtItInFlight()
    {
        // The belt prefab must be on the area before the mission is built.
        AsteroidArea();
        ShipSystems ship = MissionSetup.LeanMission(MissionSetup.OneAreaMission(m_startArea, area => { }));
        EngineLoop.Frame();

        // Physics asteroids in the squares round the ship: the belt's 27 squares but its 8 corners.
        AsteroidBeltGrid grid = Object.FindObjectOfType<AsteroidBeltGrid>();
        // Six matches m_maxDensity 6 times the cube's m_density of 1.
        Assert.Equal(6, grid.GetCurrentDensityCount());
        Assert.True(AreaManager.Instance.GetCurrentAreaInformation().IsPlayerInAsteroids());
        // A 3 x 3 x 3 block of squares is 27; dropping its 8 corners leaves 19, at 6 asteroids
        // each: 19 * 6 = 114 colliders.
        Assert.Equal(19 * 6, grid.GetComponentsInChildren<SphereCollider>().Length);

        // Landed, no asteroid comes; in flight one comes within its second, straight at the ship.
        EngineLoop.Frames(120);
        // After 2 s landed, no antagonistic asteroid exists, although the throw timer is 1 s.
        Assert.Null(Object.FindObjectOfType<AntagonisticAsteroid>());
        // Switching the motion controller to NormalFlight is what lets the belt start throwing.
        ship.GetMotionController().SetState(PlayerShipMotionControl.CurrentShipState.NormalFlight);
        Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<AntagonisticAsteroid>() != null, 120));
        AntagonisticAsteroid thrown = Object.FindObjectOfType<AntagonisticAsteroid>();
        // Thrown asteroids go under the spawning hierarchy asked for with false, not the one the
        // fighters use.
        Assert.Same(AreaManager.Instance.GetCurrentSpawningHierarchy(false), thrown.transform.parent);
        Vector3 toShip = (ship.transform.position - thrown.transform.position).normalized;
        // A dot product above 0.99 between the unit velocity and the unit direction to the ship
        // means the asteroid flies within about 8 degrees of straight at it.
        Assert.True(Vector3.Dot(thrown.GetComponent<Rigidbody>().velocity.normalized, toShip) > 0.99f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FreighterOrbitsTheStationUntilItsHullIsDestroyedAndAmbientCraftArriveInWings()
    {
        // Ambient craft use their own prefab name, so they are told apart from mission fighters by
        // name alone.
        GameObject ambient = FighterPrefab("AmbientFighter");
        MissionData mission = MissionSetup.OneAreaMission(m_startArea, area =>
        {
            // The station the mission starts at, and a freighter by it, its route ending here.
            Host.Add<LandableStation>("Athena", area).Set("m_isMissionStart", true).transform.position = new Vector3(0f, 0f, 0f);
            GameObject go = new GameObject("Freighter");
            go.transform.SetParent(area, false);
            // The freighter starts 500 out along x, inside the 150 to 550 band checked later.
            go.transform.position = new Vector3(500f, 0f, 0f);
            NonPlayerShip ship = go.AddComponent<NonPlayerShip>();
            // Top speed 40 and acceleration 20 bound how far the freighter can travel in the 10 s
            // it is watched.
            GenericShipMotionController motion = go.AddComponent<GenericShipMotionController>().Set("m_maxSpeed", 40f).Set("m_acceleration", 20f)
                .Set("m_rotateAcceleration", 5f).Set("m_maxRotateVel", 2f).Set("m_slowdown", 1f).Set("m_rotateSlowdown", 1f).Set("m_returnToUpSpeed", 1f);
            // The freighter is tagged PlayerTeam, so it never counts as an active enemy.
            TargetIdentifier target = go.AddComponent<TargetIdentifier>().Set("m_targetType", TargetManager.TargetType.PlayerTeam).Set("m_movementController", motion);
            DamageableFighterShipHull hull = go.AddComponent<DamageableFighterShipHull>().Set("m_startingHealth", 100f);
            // The movement behaviour skips soft collider checks and gets a linear 0-to-1 orbit
            // satisfaction curve.
            ship.Set("m_movement", go.AddComponent<NonPlayerShipMovementBehaviour>().Set("m_controller", motion).Set("m_selfTarget", target)
                    .Set("m_skipSoftColliderChecks", true).Set("m_orbitYAlignDistance", 50f).Set("m_orbitSatisfactionCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f)))
                .Set("m_targetIdentifier", target).Set("m_shipHull", hull).Set("m_balanaceInfluencer", go.AddComponent<BalanceReactionInfluencer>());
            // The freighter behaviour is the hub: its instruction runner switches between the
            // route planner, the orbit and the self-destroy instructions, which all point back at
            // it.
            NonPlayerShipFreighterBehaviour behaviour = go.AddComponent<NonPlayerShipFreighterBehaviour>();
            GameObject explosions = new GameObject("Explosions");
            explosions.transform.SetParent(go.transform, false);
            // Explosions starts inactive; the test expects the destroy instruction to turn it on.
            explosions.SetActive(false);
            FreighterInstructionRoutePlanner route = go.AddComponent<FreighterInstructionRoutePlanner>().Set("m_freighter", behaviour);
            // The destroy instruction's two delays are 60 each, so the single frame watched after
            // destruction only shows its start.
            behaviour.Set("m_ship", ship).Set("m_instructionRunner", go.AddComponent<InstructionRunner>()).Set("m_damageableHull", hull)
                .Set("m_objectTracker", go.AddComponent<MissionObjectLocator>()).Set("m_routePlannerInstruction", route)
                .Set("m_orbitInstruction", go.AddComponent<FreighterInstructionOrbitBase>().Set("m_freighter", behaviour).Set("m_routePlannerInstruction", route))
                .Set("m_destroyInstruction", go.AddComponent<FreighterInstructionDestroySelfFreighter>().Set("m_freighter", behaviour)
                    .Set("m_explosionSpawnerEnabler", explosions).Set("m_delayBeforeFlash", 60f).Set("m_delayBeforeDestruction", 60f));

            // Ambient traffic: one group (1 to 2, the top excluded) of a two-craft wing.
            Host.Add<AmbientCraftSpawner>("Ambient", area).Set("m_preset", Preset(ambient, ambient)).Set("m_minGroupsToSpawn", 1).Set("m_maxGroupsToSpawn", 2);
        });
        MissionSetup.LeanMission(mission);
        EngineLoop.Frame();
        // The mission's copy of the freighter, its route ending where it is.
        NonPlayerShipFreighterBehaviour freighter = Object.FindObjectOfType<NonPlayerShipFreighterBehaviour>();
        // Giving the start area as both ends of the route means the freighter has already arrived,
        // so it should go straight to orbiting.
        freighter.SetAreaToNavigateTo(m_startArea, m_startArea);
        EngineLoop.Frame();

        // The ambient wing sits 400 to 1000 out, 300 to 800 above or below.
        List<FighterWingMember> craft = Object.FindObjectsOfType<FighterWingMember>().ToList();
        // Two craft means one group of two, which the exclusive top of 2 in m_maxGroupsToSpawn
        // guarantees.
        Assert.Equal(2, craft.Count);
        Assert.Same(craft[0].GetFighterWing(), craft[1].GetFighterWing());
        Vector3 at = craft[0].transform.position;
        // The horizontal distance from the origin is measured on the x-z plane, and the 400 to
        // 1000 band is widened by 30 on each side.
        Assert.InRange(new Vector2(at.x, at.z).magnitude, 370f, 1030f);
        Assert.InRange(Mathf.Abs(at.y), 300f, 800f);

        // Arrived, the freighter circles the station, keeping within its orbit band.
        Assert.IsType<FreighterInstructionOrbitBase>(freighter.GetInstructionRunner().GetCurrentInstruction());
        Vector3 start = freighter.transform.position;
        // 600 frames is 10 s of orbiting.
        EngineLoop.Frames(600);
        Assert.IsType<FreighterInstructionOrbitBase>(freighter.GetInstructionRunner().GetCurrentInstruction());
        // Moving over 100 units shows it is circling rather than holding still, while the
        // magnitude check keeps it within 150 to 550 of the station at the origin.
        Assert.True(Vector3.Distance(start, freighter.transform.position) > 100f);
        Assert.InRange(freighter.transform.position.magnitude, 150f, 550f);

        // Its hull destroyed, the freighter starts its destruction: the explosions come on.
        freighter.GetHullHealth().ForceDestroy();
        // One frame is enough for the runner to switch to the destroy instruction.
        EngineLoop.Frame();
        Assert.IsType<FreighterInstructionDestroySelfFreighter>(freighter.GetInstructionRunner().GetCurrentInstruction());
        Assert.True(freighter.transform.Find("Explosions").gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A mothership module: its own hull, shown intact or destroyed, and a target of its own.
    private static DamageableHierarchy Module(string name, Transform parent)
    {
        // Each module gets the same layout: its own 50-health hull, an intact and a destroyed
        // child hierarchy, and an EnemyTeam target.
        DamageableHierarchy module = Host.Add<DamageableHierarchy>(name, parent);
        GameObject intact = new GameObject(name + "Intact");
        intact.transform.SetParent(module.transform, false);
        GameObject destroyed = new GameObject(name + "Destroyed");
        destroyed.transform.SetParent(module.transform, false);
        // Because each module carries an EnemyTeam target, each counts as one active enemy, which
        // is why the mothership alone shows two.
        return module.Set("m_damageable", module.gameObject.AddComponent<DamageableFighterShipHull>().Set("m_startingHealth", 50f))
            .Set("m_activeHierarchy", intact).Set("m_destroyedHierarchy", destroyed)
            .Set("m_targetIdentifier", module.gameObject.AddComponent<TargetIdentifier>().Set("m_targetType", TargetManager.TargetType.EnemyTeam));
    }

    [Fact]
    public void MothershipLaunchesFightersOnItsTimerAndWhenItsEngineCoreFallsEverythingGoesAndTheFightersFlee()
    {
        GameObject fighter = FighterPrefab("Fighter");
        MissionData mission = MissionSetup.OneAreaMission(m_startArea, area =>
        {
            // The mothership sits 2000 out along z.
            EnemyMothership mothership = Host.Add<EnemyMothership>("Mothership", area);
            mothership.transform.position = new Vector3(0f, 0f, 2000f);
            // The launcher is parented to the mothership and has no waves of its own; the
            // mothership drives it with m_spawnerTime 5.
            FighterSpawner launcher = Host.Add<FighterSpawner>("Launcher", mothership.transform).Set("m_orderedPresets", new[] { Preset(fighter, fighter) }).Set("m_wavesToSpawn", new int[0]);
            // One engine core, one shield generator, a 1000-health hull, a top speed of 20 and no
            // engine exhausts.
            mothership.Set("m_engineCore", Module("EngineCore", mothership.transform)).Set("m_shieldGenerators", new[] { Module("ShieldGenerator", mothership.transform) })
                .Set("m_fighterHull", mothership.gameObject.AddComponent<DamageableFighterShipHull>().Set("m_startingHealth", 1000f))
                .Set("m_movementController", mothership.gameObject.AddComponent<GenericShipMotionController>().Set("m_maxSpeed", 20f))
                .Set("m_engineExhausts", new EffectEngineExhaustController[0]).Set("m_spawner", launcher).Set("m_spawnerTime", 5f);
        });
        MissionSetup.LeanMission(mission);
        EngineLoop.Frame();
        EnemyMothership ship = Object.FindObjectOfType<EnemyMothership>();
        Assert.Equal(1, ship.GetActiveShieldGeneratorCount());
        // The two enemies are the engine core and the shield generator; the mothership object
        // itself gets no TargetIdentifier.
        Assert.Equal(2, TargetManager.Instance.GetNumActiveEnemies());

        // Every 5 seconds it launches a wing of two.
        Assert.True(EngineLoop.RunUntil(() => TargetManager.Instance.GetNumActiveEnemies() == 4, 5 * 60 + 10));
        // Four is the two modules plus one launched wing of two; 5 * 60 + 10 frames gives the 5 s
        // timer ten frames of slack.
        Assert.Equal(2, Object.FindObjectsOfType<FighterWingMember>().Length);

        // The engine core is shot down: every module and the hull go, the sting plays, the
        // achievement is won, and the fighters flee.
        DamageableHierarchy core = ship.transform.Find("EngineCore").GetComponent<DamageableHierarchy>();
        // Only the core's hull is destroyed; the test expects the generator, the mothership hull
        // and the fighters' fleeing to follow within two frames.
        core.GetComponent<DamageableFighterShipHull>().ForceDestroy();
        EngineLoop.Frames(2);
        Assert.Equal(0, ship.GetActiveShieldGeneratorCount());
        Assert.True(ship.GetComponent<DamageableFighterShipHull>().IsDestroyed());
        Assert.Contains("STING_MOTHERSHIP_DEFEAT", WingroveRoot.PostedEventNames);
        Assert.True(AchievementSystem.Instance.GetAchievement("ACloseEncounter").IsUnlocked());
        Assert.All(Object.FindObjectsOfType<NonPlayerShipStandardAIPlaylist>(), p => Assert.True(p.IsFleeing()));
        // The modules have left the target list; the two fighters are still there.
        Assert.Equal(2, TargetManager.Instance.GetNumActiveEnemies());

        // The fighters fly off beyond 1500 and vanish, and no more are launched.
        EngineLoop.Frames(6 * 60);
        // 6 * 60 frames outlasts the 5 s launch timer, so an empty result also shows that no
        // further wing was launched.
        Assert.Empty(Object.FindObjectsOfType<FighterWingMember>());
        Assert.Equal(0, TargetManager.Instance.GetNumActiveEnemies());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
