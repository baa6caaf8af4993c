/*
 * Builds a cubic grid of squares, gives each square that falls inside a belt area a target
 * asteroid count, and lays every asteroid out in flat native arrays in which each square owns one
 * contiguous slice. Each frame Update spawns pooled physics objects for the squares nearest the
 * ship and returns them to the pool for squares further out. It then runs a transform-copy job
 * followed by a LOD job over the flat arrays, and sorts the results by mesh into instanced draw
 * batches. SpawnAsteroids must run before Update reads these arrays, and TearDown releases the
 * native memory that SpawnAsteroids allocated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Jobs;
using Unity.Jobs;
using Unity.Collections;

public class AsteroidBeltGrid : MonoBehaviour
{
    /// <summary>
    /// Half the grid's span in world units; on every axis the first square's centre sits at
    /// -m_maxHalfSize.
    /// </summary>
    [SerializeField]
    float m_maxHalfSize = 1500.0f;
    /// <summary>
    /// Squares per axis; the grid is a cube, so 20 gives 8000 squares.
    /// </summary>
    [SerializeField]
    int m_maxGridSquaresLength = 20;

    [SerializeField]
    ParentTransformSplitter m_spawningTransform;

    [SerializeField]
    AsteroidBeltTypeData m_asteroidBeltTypeData;

    [SerializeField]
    AsteroidBeltArea[] m_beltAreas;

    TransformAccessArray m_asteroidTransformAccess;

    /// <summary>
    /// These arrays share one index per asteroid: slot n of the asteroids, render matrices, target
    /// LODs, the transform access array and m_allAsteroidTransforms all describe the same asteroid.
    /// </summary>
    NativeArray<ActiveAsteroid> m_allAsteroidsNative;
    NativeArray<Matrix4x4> m_allRenderMatricesNative;
    NativeArray<int> m_allTargetLods;
    NativeArray<AsteroidBeltGridSquare> m_allGridSquares;
    Transform[] m_allAsteroidTransforms;

    /// <summary>
    /// For each mesh, 8 preallocated batch arrays of m_maxBatch matrices, indexed as mesh * 8 +
    /// batch.
    /// </summary>
    Matrix4x4[][] m_renderMeshMatricesCSharp;
    Matrix4x4[] m_renderMatricesCSharpSingleList;
    int[] m_allTargetLodsCSharp;
    AsteroidBeltGridSquare[] m_allGridSquaresCSharp;
    /// <summary>
    /// Instances per DrawMeshInstanced call, kept below that call's limit of 1023.
    /// </summary>
    static int m_maxBatch = 1000;

    /// <summary>
    /// For each mesh, m_count is the fill of its current batch and m_loops is that batch's number;
    /// both are cleared every frame.
    /// </summary>
    int[] m_count;
    int[] m_loops;
    MaterialPropertyBlock m_mpb;

    /// <summary>
    /// Progress toward the next antagonistic spawn; a spawn happens once it passes 1.
    /// </summary>
    float m_antagonisticCountdown;
    int m_antagonisticObjectId;

    /// <summary>
    /// Lets SpawnAsteroids build the grid only once, and lets TearDown dispose only what was
    /// allocated.
    /// </summary>
    bool m_setUp;

    void Awake()
    {
        m_mpb = new MaterialPropertyBlock();
    }

    /// <summary>
    /// Fires the asteroid warning crew speech each time the component is enabled.
    /// </summary>
    private void OnEnable()
    {
        JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.AsteroidWarning, null, null);
    }

    public void SpawnAsteroids()
    {
        if (!m_setUp)
        {
            // Requests pooling of the antagonistic prefab with a count of 5 and caches its
            // instance id, which DoAntagonisticAsteroid passes to the pool when spawning.
            if (m_asteroidBeltTypeData.DoAntagonisticAsteroids())
            {
                m_antagonisticObjectId = m_asteroidBeltTypeData.GetAntagonisticAsteroidPrefab().GetInstanceID();
                JalreFen.Singleton<PoolManager>.Instance.PoolPrefab(m_asteroidBeltTypeData.GetAntagonisticAsteroidPrefab(), 5);
            }

            // Squares are added with k varying fastest, then j, then i, so each square's list
            // position equals GetGridSquareIndex(k, j, i): with 20 per axis, square (3, 2, 1)
            // lands at 3 + 2*20 + 1*400 = 443.
            List<AsteroidBeltGridSquare> allGrid = new List<AsteroidBeltGridSquare>();
            for(int i =0; i < m_maxGridSquaresLength; ++i)
            {
                for(int j = 0; j < m_maxGridSquaresLength; ++j)
                {
                    for (int k = 0; k < m_maxGridSquaresLength; ++k)
                    {
                        AsteroidBeltGridSquare newGridSquare = new AsteroidBeltGridSquare();
                        newGridSquare.m_gridRef = new Vector3Int(k, j, i);
                        newGridSquare.m_gridSize = GetSquareSize();
                        // Centres step by GetSquareSize from -m_maxHalfSize; with a half size of
                        // 1500 and 20 squares the step is 150, so square 10 is centred at 0.
                        newGridSquare.m_centrePos = new Vector3(-m_maxHalfSize + k * GetSquareSize(), -m_maxHalfSize + j * GetSquareSize(), -m_maxHalfSize + i * GetSquareSize());
                        allGrid.Add(newGridSquare);
                    }
                }
            }

            m_allGridSquaresCSharp = allGrid.ToArray();

            foreach(AsteroidBeltArea belt in m_beltAreas)
            {
                // Each belt's box is sampled on a lattice of half a square, one sample per cell
                // centre: with extents.x 300 and a step of 75, numX is 8 and the samples run from
                // -262.5 to 262.5 in the belt's local space.
                float subGridSize = GetSquareSize() * 0.5f;
                int numX = Mathf.RoundToInt(belt.GetExtents().x*2f / subGridSize);
                int numY = Mathf.RoundToInt(belt.GetExtents().y * 2f / subGridSize);
                int numZ = Mathf.RoundToInt(belt.GetExtents().z * 2f / subGridSize);
                Vector3 startPos = -belt.GetExtents() + new Vector3(subGridSize/2f, subGridSize/2f, subGridSize/2f);

                for(int x = 0; x < numX; ++x)
                {
                    for(int y = 0; y < numY; ++y)
                    {
                        for(int z = 0; z < numZ; ++z)
                        {
                            Vector3 subLocal = startPos + new Vector3(subGridSize * x, subGridSize * y, subGridSize * z);
                            // The samples go through the belt's local-to-world matrix, so a
                            // rotated or scaled belt marks the squares its world-space box
                            // reaches.
                            Vector3 subPosWorld = belt.transform.localToWorldMatrix.MultiplyPoint(subLocal);
                            Vector3Int grid = GetGridRef(subPosWorld);
                            int gridSquareIndex = AsteroidBeltGridSquare.GetGridSquareIndex(grid.x, grid.y, grid.z, m_maxGridSquaresLength);
                            // Samples outside the grid yield -1 and are skipped.
                            if (gridSquareIndex > -1)
                            {
                                AsteroidBeltGridSquare worked = m_allGridSquaresCSharp[gridSquareIndex];
                                // Overlapping belts keep the highest count: type density 20 times
                                // belt density 0.5 rounds to 10, and a later belt giving 6 leaves
                                // it at 10. A negative belt density clears the square to 0, but a
                                // belt processed after it can raise the count again through
                                // Mathf.Max.
                                worked.m_targetAsteroids = Mathf.Max(worked.m_targetAsteroids,Mathf.RoundToInt(m_asteroidBeltTypeData.GetDensity()* belt.GetDensity()));
                                if(belt.GetDensity() < 0.0f)
                                {
                                    worked.m_targetAsteroids = 0;
                                }
                                m_allGridSquaresCSharp[gridSquareIndex] = worked;
                            }
                        }
                    }
                }
            }

            // A running sum gives each square its slice: counts 3, 0, 5 give starts 0, 3, 3 and a
            // total of 8, so square n's asteroids occupy [m_sliceStart, m_sliceStart +
            // m_targetAsteroids).
            int numTotalAsteroids = 0;
            for (int i = 0; i < m_allGridSquaresCSharp.Length; ++i)
            {
                AsteroidBeltGridSquare worked = m_allGridSquaresCSharp[i];

                worked.m_sliceStart = numTotalAsteroids;
                m_allGridSquaresCSharp[i] = worked;
                numTotalAsteroids += worked.m_targetAsteroids;
            }

            // Everything is sized by that total and allocated with Allocator.Persistent, so it
            // lives until TearDown disposes it.
            m_asteroidTransformAccess = new TransformAccessArray(numTotalAsteroids);

            m_allAsteroidsNative = new NativeArray<ActiveAsteroid>(numTotalAsteroids, Allocator.Persistent);
            m_allRenderMatricesNative = new NativeArray<Matrix4x4>(numTotalAsteroids, Allocator.Persistent);
            m_allTargetLods = new NativeArray<int>(numTotalAsteroids, Allocator.Persistent);
            m_allGridSquares = new NativeArray<AsteroidBeltGridSquare>(m_allGridSquaresCSharp, Allocator.Persistent);

            for (int gridIter = 0; gridIter < m_allGridSquaresCSharp.Length; ++gridIter)
            {
                AsteroidBeltGridSquare gridSquare = m_allGridSquaresCSharp[gridIter];
                for (int iter = 0; iter < gridSquare.m_targetAsteroids; ++iter)
                {
                    // Each asteroid is placed uniformly at random within its square's cube, with a
                    // random rotation and type; one random scale multiplies both the mesh and the
                    // collider base scale of the chosen type.
                    Vector3 position = gridSquare.m_centrePos + new Vector3(UnityEngine.Random.Range(-GetSquareSize() * 0.5f, GetSquareSize() * 0.5f), UnityEngine.Random.Range(-GetSquareSize() * 0.5f, GetSquareSize() * 0.5f), UnityEngine.Random.Range(-GetSquareSize() * 0.5f, GetSquareSize() * 0.5f));
                    Quaternion rotation = Quaternion.Euler(m_asteroidBeltTypeData.GetRotation());

                    AsteroidBeltTypeData.AsteroidType chosenType = m_asteroidBeltTypeData.GetRandomAsteroidType();
                    float randScale = m_asteroidBeltTypeData.GetScale();
                    float meshScale = randScale * chosenType.m_meshScaleBase;
                    float colliderScale = randScale * chosenType.m_colliderScaleBase;

                    ActiveAsteroid asteroid = new ActiveAsteroid(position, meshScale, rotation, colliderScale, chosenType.m_lodIndex, gridIter);

                    m_allAsteroidsNative[gridSquare.m_sliceStart + iter] = asteroid;
                    // The matrix that SetPosition returns becomes the initial render matrix, so
                    // asteroids can be drawn before any physics object exists.
                    m_allRenderMatricesNative[gridSquare.m_sliceStart + iter] = asteroid.SetPosition(position, rotation);
                }
            }

            int meshLength = m_asteroidBeltTypeData.GetMeshes().Length;
            // Each mesh gets 8 batches of m_maxBatch, so at most 8000 instances per mesh are drawn
            // at the default batch size.
            m_renderMeshMatricesCSharp = new Matrix4x4[meshLength * 8][];
            for(int i =0; i < meshLength * 8; ++i)
            {
                m_renderMeshMatricesCSharp[i] = new Matrix4x4[m_maxBatch];
            }

            // A slot holds a transform only while its square is in full simulation; otherwise it
            // stays null.
            m_allAsteroidTransforms = new Transform[numTotalAsteroids];

            m_allTargetLodsCSharp = new int[numTotalAsteroids];
            m_renderMatricesCSharpSingleList = new Matrix4x4[numTotalAsteroids];
            // Update reads each asteroid's rotation from this managed copy when it spawns that
            // asteroid's physics object.
            m_allRenderMatricesNative.CopyTo(m_renderMatricesCSharpSingleList);

            m_count = new int[meshLength];
            m_loops = new int[meshLength];

            m_setUp = true;
        }
    }

    /// <summary>
    /// Disposes every native array and the transform access array, but only once SpawnAsteroids has
    /// allocated them.
    /// </summary>
    public void TearDown()
    {
        if (m_setUp)
        {
            m_allGridSquares.Dispose();
            m_allAsteroidsNative.Dispose();
            m_allRenderMatricesNative.Dispose();
            m_allTargetLods.Dispose();
            m_asteroidTransformAccess.Dispose();
        }
    }

    /// <summary>
    /// Side length of one square: 1500 * 2 / 20 = 150 with the defaults.
    /// </summary>
    public float GetSquareSize()
    {
        return m_maxHalfSize * 2.0f / m_maxGridSquaresLength;
    }

    /// <summary>
    /// Maps a world point to the square whose centre is nearest by rounding, the inverse of the
    /// centre formula: with the defaults x = 80 gives 1580 / 3000 * 20 = 10.53, which rounds to 11,
    /// centred at 150. Points off the grid give refs below 0 or at least m_maxGridSquaresLength,
    /// which GetGridSquareIndex turns into -1.
    /// </summary>
    Vector3Int GetGridRef(Vector3 containedPoint)
    {
        int x = Mathf.RoundToInt(((containedPoint.x - -m_maxHalfSize) / (m_maxHalfSize * 2f) * m_maxGridSquaresLength));
        int y = Mathf.RoundToInt(((containedPoint.y - -m_maxHalfSize) / (m_maxHalfSize * 2f) * m_maxGridSquaresLength));
        int z = Mathf.RoundToInt(((containedPoint.z - -m_maxHalfSize) / (m_maxHalfSize * 2f) * m_maxGridSquaresLength));

        return new Vector3Int(x,y,z);
    }

    private void Update()
    {
        Vector3 playerPostion = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position;

        // Only the 7 x 7 x 7 block of squares around the ship's square is visited each frame.
        Vector3Int gridRefStartPos = GetGridRef(playerPostion);

        // Now loop relative ones.
        for(int x = -3; x <= 3; ++x)
        {
            for (int y = -3; y <= 3; ++y)
            {
                for (int z = -3; z <= 3; ++z)
                {
                    int gridSquareIndex = AsteroidBeltGridSquare.GetGridSquareIndex(gridRefStartPos.x + x, gridRefStartPos.y + y, gridRefStartPos.z + z, m_maxGridSquaresLength);

                    if (gridSquareIndex > -1)
                    {
                        AsteroidBeltGridSquare square = m_allGridSquaresCSharp[gridSquareIndex];

                        // This test sums the distances along each axis, so only squares close to
                        // the ship pass it.
                        if (Mathf.Abs(x) + Mathf.Abs(y) + Mathf.Abs(z) <= 2)
                        {
                            // On entering full simulation, each asteroid in the slice gets a
                            // pooled physics object at its stored position, with the rotation from
                            // its last render matrix and with the collider scale instead of the
                            // mesh scale.
                            if (square.m_isFullSim == 0)
                            {
                                square.m_isFullSim = 1;

                                for (int i = 0; i < square.m_targetAsteroids; ++i)
                                {
                                    // Spawn asteroid pool.
                                    ActiveAsteroid indexedAsteroid = m_allAsteroidsNative[square.m_sliceStart + i];
                                    int poolRef;
                                    GameObject poolToSpawn = m_asteroidBeltTypeData.GetAsteroidPrefab(out poolRef);
                                    GameObject asteroid = JalreFen.Singleton<PoolManager>.Instance.GetFromPoolNoReparent(poolToSpawn, poolRef);
                                    m_spawningTransform.SetChild(asteroid.transform);

                                    asteroid.transform.SetPositionAndRotation(indexedAsteroid.m_position, m_renderMatricesCSharpSingleList[(square.m_sliceStart + i)].rotation);
                                    asteroid.transform.localScale = indexedAsteroid.m_colliderScale * Vector3.one;

                                    m_allAsteroidTransforms[square.m_sliceStart + i] = asteroid.transform;
                                }

                                // SetTransforms rebuilds the whole transform access array from
                                // m_allAsteroidTransforms, which keeps transform index equal to
                                // asteroid index; CopyToAsteroidJob relies on that match.
                                m_asteroidTransformAccess.SetTransforms(m_allAsteroidTransforms);
                                // The square is a struct copy, so the flag change takes effect
                                // only once it is written back.
                                m_allGridSquaresCSharp[gridSquareIndex] = square;
                            }
                        }
                        else
                        {
                            // Squares in the block whose summed distance exceeds 2 and that are
                            // still simulated return their objects to the pool, and their slots in
                            // both transform arrays are cleared.
                            if (square.m_isFullSim != 0)
                            {
                                square.m_isFullSim = 0;
                                for (int i = square.m_sliceStart; i < square.m_sliceStart + square.m_targetAsteroids; ++i)
                                {
                                    JalreFen.Singleton<PoolManager>.Instance.ReturnToPool(m_allAsteroidTransforms[i].gameObject);
                                    m_allAsteroidTransforms[i] = null;
                                    m_asteroidTransformAccess[i] = null;
                                }
                                m_allGridSquaresCSharp[gridSquareIndex] = square;
                            }
                        }
                    }
                }
            }
        }

        // Pushes the updated m_isFullSim flags into the native squares before CopyToAsteroidJob
        // reads them.
        m_allGridSquares.CopyFrom(m_allGridSquaresCSharp);

        CopyToAsteroidJob copyPositionsJob = new CopyToAsteroidJob { m_asteroids = m_allAsteroidsNative, m_asteroidPositions = m_allRenderMatricesNative, m_gridSquares = m_allGridSquares };
        // Scheduled with no dependency; its handle becomes the LOD job's dependency, so LODs use
        // the copied positions.
        JobHandle job = copyPositionsJob.Schedule(m_asteroidTransformAccess, new JobHandle());

        // The squared distances of 750 and 1750 separate the near, middle and far LOD meshes.
        GetLodJob computeLodJob = new GetLodJob
        {
            m_asteroids = m_allAsteroidsNative,
            m_asteroidTargetLod = m_allTargetLods,
            m_cameraPosition = JalreFen.Singleton<ContextControl>.Instance.GetMainCamera().transform.position,
            m_cameraDirection = JalreFen.Singleton<ContextControl>.Instance.GetMainCamera().transform.forward,
            m_fovDot = Mathf.Cos(Mathf.Deg2Rad * 1.2f * (JalreFen.Singleton<ContextControl>.Instance.GetMainCamera().fieldOfView)),
            m_lod1LevelDistSqr = (750f*750f),
            m_lod2LevelDistSqr = (1750f* 1750f),
        };

        // Runs over every asteroid slot in batches of 32, after the copy job.
        JobHandle jobLod = computeLodJob.Schedule(m_allAsteroidTransforms.Length, 32, job);

        // Completing here finishes both jobs this frame, so their native results can be copied
        // back into the managed arrays read below.
        jobLod.Complete();

        m_allGridSquares.CopyTo(m_allGridSquaresCSharp);
        m_allTargetLods.CopyTo(m_allTargetLodsCSharp);
        m_allRenderMatricesNative.CopyTo(m_renderMatricesCSharpSingleList);

        int meshLength = m_asteroidBeltTypeData.GetMeshes().Length;

        Array.Clear(m_loops, 0, meshLength);
        Array.Clear(m_count, 0, meshLength);

        for(int i = 0; i < m_allTargetLodsCSharp.Length; ++i)
        {
            int lod = m_allTargetLodsCSharp[i];

            // A value of -1 marks an asteroid behind the camera, which is not drawn; any other
            // value is a mesh index into m_count and the mesh list.
            if (lod >= 0)
            {
                int counter = m_count[lod];
                // When a batch holds m_maxBatch, the next batch for this mesh starts. Past 8
                // batches further asteroids of this mesh are not drawn.
                if (counter == m_maxBatch)
                {
                    if (m_loops[lod] == 7)
                        continue;
                    m_loops[lod]+=1;
                    counter = 0;
                    m_count[lod] = 0;
                }

                // For example, 2500 asteroids on one mesh fill batches 0 and 1 to 1000 and put 500
                // in batch 2, leaving m_loops at 2.
                m_renderMeshMatricesCSharp[lod * 8 + m_loops[lod]][counter] = m_renderMatricesCSharpSingleList[i];
                m_count[lod]++;
            }
        }

        int layerMask = 0;

        for(int i =0; i < meshLength; ++i)
        {
            Mesh mesh = m_asteroidBeltTypeData.GetMeshes()[i];

            for(int k = 0; k <= m_loops[i];++k)
            {
                // Every batch before the last is full, so only the last uses m_count; the 2500
                // example draws 1000, 1000 and 500.
                int count = k == m_loops[i] ? m_count[i] : m_maxBatch;

                // Mesh i is drawn with material i and submesh 0, without casting or receiving
                // shadows, and layerMask is passed as the layer, so the draw goes to layer 0.
                Graphics.DrawMeshInstanced(mesh, 0, m_asteroidBeltTypeData.GetMaterial()[i], m_renderMeshMatricesCSharp[i * 8 + k], count, m_mpb, UnityEngine.Rendering.ShadowCastingMode.Off, false, layerMask);
            }
        }

        if (m_asteroidBeltTypeData.DoAntagonisticAsteroids())
            DoAntagonisticAsteroid();
    }

    /// <summary>
    /// Returns the target count of the ship's square, or 0 before setup or when the ship is outside
    /// the grid.
    /// </summary>
    public int GetCurrentDensityCount()
    {
        if(m_setUp)
        {
            Vector3 playerPostion = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position;
            Vector3Int gridRefStartPos = GetGridRef(playerPostion);

            int index = AsteroidBeltGridSquare.GetGridSquareIndex(gridRefStartPos.x, gridRefStartPos.y, gridRefStartPos.z, m_maxGridSquaresLength);
            if(index != -1)
                return m_allGridSquaresCSharp[index].m_targetAsteroids;
        }
        return 0;
    }

    void DoAntagonisticAsteroid()
    {
        Vector3 playerPostion = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position;
        Vector3Int gridRefStartPos = GetGridRef(playerPostion);

        int index = AsteroidBeltGridSquare.GetGridSquareIndex(gridRefStartPos.x, gridRefStartPos.y, gridRefStartPos.z, m_maxGridSquaresLength);
        if (index != -1)
        {
            AsteroidBeltGridSquare square = m_allGridSquaresCSharp[index];

            bool anyJetsActive = false;

            // Only evasive manoeuvres and normal flight count as jets active; any other state
            // resets the countdown.
            switch (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState())
            {
                case PlayerShipMotionControl.CurrentShipState.EvasiveMan:
                case PlayerShipMotionControl.CurrentShipState.NormalFlight:
                        anyJetsActive = true;
                        break;
                default:
                    break;
            }

            if (anyJetsActive && square.m_targetAsteroids >= m_asteroidBeltTypeData.GetAntagonisticAsteroidCountThreshold())
            {
                float maxTimer = m_asteroidBeltTypeData.GetAntagonisticAsteroidTimer(square.m_targetAsteroids);

                if (maxTimer != 0f)
                {
                    // The countdown advances by deltaTime / maxTimer, so from a start value r a
                    // spawn comes after (1 - r) * maxTimer seconds: with maxTimer 4, a reset to
                    // -0.5 waits 6 seconds and a reset to 0.25 waits 3.
                    m_antagonisticCountdown += (1f / maxTimer) * Time.deltaTime;

                    if (m_antagonisticCountdown > 1f)
                    {
                        m_antagonisticCountdown = UnityEngine.Random.Range(-0.5f, 0.25f);

                        float shipEvasiveness = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetEvasiveness();
                        // The chance of a correct evasion equals the ship's evasiveness; a value
                        // of 1 or more always passes.
                        bool shouldEvadeCorrectly = UnityEngine.Random.Range(0f, 1f) < shipEvasiveness;

                        GameObject antaObj = JalreFen.Singleton<PoolManager>.Instance.GetFromPoolNoReparent(m_asteroidBeltTypeData.GetAntagonisticAsteroidPrefab(), m_antagonisticObjectId);
                        antaObj.transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(false);

                        bool flipComesFromEnd = UnityEngine.Random.Range(0, 2) == 1;
                        // A coin flip places the asteroid 300 units ahead of the ship or 175
                        // behind, plus a random 30-unit offset, and the same flag goes to SetUp.
                        Vector3 zOffset = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.forward * (flipComesFromEnd ? 300.0f : -175f);
                        antaObj.transform.position = playerPostion + UnityEngine.Random.onUnitSphere * 30.0f + zOffset;
                        antaObj.GetComponent<AntagonisticAsteroid>().SetUp(shouldEvadeCorrectly, flipComesFromEnd);
                    }
                }
            }
            else
            {
                // Below the threshold or without jets, the countdown is re-randomised every frame,
                // so no progress carries over.
                m_antagonisticCountdown = UnityEngine.Random.Range(-0.5f, 0.25f);
            }
        }
    }
}

/// <summary>
/// One grid cell, held in both a managed and a native array; it is a struct, so an edited copy only
/// takes effect once it is written back. m_isFullSim is an int flag that CopyToAsteroidJob reads.
/// </summary>
public struct AsteroidBeltGridSquare
{
    public float m_gridSize;
    public Vector3Int m_gridRef;
    public Vector3 m_centrePos;

    public int m_isFullSim;
    /// <summary>
    /// Start of this square's asteroid slice in the flat arrays.
    /// </summary>
    public int m_sliceStart;
    public int m_targetAsteroids;

    /// <summary>
    /// Flattens a grid reference with x varying fastest; any axis outside [0, length) returns -1,
    /// and each caller checks for that before indexing.
    /// </summary>
    public static int GetGridSquareIndex(int x, int y, int z, int m_maxGridSquaresLength)
    {
        if(x >= 0 && y >= 0 && z >= 0 && x < m_maxGridSquaresLength && y < m_maxGridSquaresLength && z < m_maxGridSquaresLength)
        {
            return x + y * (m_maxGridSquaresLength) + z * (m_maxGridSquaresLength * m_maxGridSquaresLength);
        }

        return -1;
    }
}
