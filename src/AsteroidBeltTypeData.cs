/*
 * Holds one belt type's tunable ranges and draws random samples from them: rotations, scales,
 * velocities and asteroid types, along with the meshes, materials and physics prefab used to draw
 * and simulate asteroids. Its antagonistic settings map a square's asteroid count to a spawn
 * interval.
 */
using UnityEngine;

[CreateAssetMenu(menuName ="Space Crew/Asteroid Belt Type Data")]
public class AsteroidBeltTypeData : ScriptableObject
{
    [SerializeField]
    Vector3 m_minAnglesRotation = new Vector3(-180f, -180f, -180f);
    [SerializeField]
    Vector3 m_maxAnglesRotation = new Vector3(180f, 180f, 180f);
    /// <summary>
    /// Multiplies each axis of a random angular velocity, so an axis set to 0 never spins.
    /// </summary>
    [SerializeField]
    Vector3 m_angularVelocityMask = Vector3.one;

    [SerializeField]
    GameObject m_asteroidPhysicsPrefab;
    [SerializeField]
    float m_maxAsteroidVelocity;
    [SerializeField]
    float m_maxAsteroidAngularVelocity;
    [SerializeField]
    Mesh[] m_asteroidMeshes;
    /// <summary>
    /// A type is picked uniformly at random; its m_lodIndex and base scales feed each new asteroid.
    /// </summary>
    [SerializeField]
    AsteroidType[] m_asteroidLodType;
    /// <summary>
    /// Paired with m_asteroidMeshes by index when drawing.
    /// </summary>
    [SerializeField]
    Material[] m_material;

    [SerializeField]
    float m_scaleMin = 0.5f;
    [SerializeField]
    float m_scaleMax = 1.0f;
    /// <summary>
    /// Multiplied by each belt's own density to give a square's target count.
    /// </summary>
    [SerializeField]
    int m_maxDensity = 20;

    [SerializeField]
    GameObject m_antagonisticAsteroidPrefab;
    [SerializeField]
    bool m_doAntagonisticAsteroids;
    [SerializeField]
    float m_antagonisticAsteroidTimerMinAsteroids;
    [SerializeField]
    float m_antagonisticAsteroidTimerMaxAsteroids;
    [SerializeField]
    int m_asteroidsPerGridThresholdAntagonisticMin;
    [SerializeField]
    int m_asteroidsPerGridThresholdAntagonisticMax;
    
    int m_asteroidPhysicsObjectId;

    public bool DoAntagonisticAsteroids()
    {
        return m_doAntagonisticAsteroids;
    }

    public GameObject GetAntagonisticAsteroidPrefab()
    {
        return m_antagonisticAsteroidPrefab;
    }

    public float GetAntagonisticAsteroidTimer(int numAsts)
    {
        // Maps the count between the min and max thresholds onto the two timers: thresholds 10 and
        // 30 with timers 8 and 2 give 5 seconds for 20 asteroids, and counts outside that range
        // take the end timer.
        float lerpVal = Mathf.Clamp01(Mathf.InverseLerp(m_asteroidsPerGridThresholdAntagonisticMin, m_asteroidsPerGridThresholdAntagonisticMax, numAsts));

        return Mathf.Lerp(m_antagonisticAsteroidTimerMinAsteroids, m_antagonisticAsteroidTimerMaxAsteroids, lerpVal);
    }

    public int GetAntagonisticAsteroidCountThreshold()
    {
        // The min threshold also sets the count a square needs before spawns can start.
        return m_asteroidsPerGridThresholdAntagonisticMin;
    }

    public Mesh[] GetMeshes()
    {
        return m_asteroidMeshes;
    }

    public Material[] GetMaterial()
    {
        return m_material;
    }

    public AsteroidType GetRandomAsteroidType()
    {
        // The integer Range excludes its upper bound, so the result is a valid index from 0 to
        // Length - 1.
        return m_asteroidLodType[UnityEngine.Random.Range(0, m_asteroidLodType.Length)];
    }

    /// <summary>
    /// The prefab's instance id is fetched once and reused as the pool key.
    /// </summary>
    public GameObject GetAsteroidPrefab(out int objectId)
    {
        if(m_asteroidPhysicsObjectId == 0)
        {
            m_asteroidPhysicsObjectId = m_asteroidPhysicsPrefab.GetInstanceID();
        }
        objectId = m_asteroidPhysicsObjectId;
        return m_asteroidPhysicsPrefab;
    }

    public Vector3 GetAngularVelocityMask()
    {
        return m_angularVelocityMask;
    }

    public Vector3 GetAngularVelocity()
    {
        return new Vector3(Random.Range(-m_maxAsteroidAngularVelocity, m_maxAsteroidAngularVelocity) * m_angularVelocityMask.x, Random.Range(-m_maxAsteroidAngularVelocity, m_maxAsteroidAngularVelocity) * m_angularVelocityMask.y, Random.Range(-m_maxAsteroidAngularVelocity, m_maxAsteroidAngularVelocity) * m_angularVelocityMask.z);
    }

    public Vector3 GetVelocity()
    {
        // insideUnitSphere gives speeds from 0 up to m_maxAsteroidVelocity in any direction.
        return m_maxAsteroidVelocity * Random.insideUnitSphere;
    }

    public float GetMaxVelocity()
    {
        return m_maxAsteroidVelocity;
    }

    public Vector3 GetRotation()
    {
        // Each Euler angle is drawn on its own; the defaults of -180 to 180 allow any orientation.
        return new Vector3(Random.Range(m_minAnglesRotation.x, m_maxAnglesRotation.x), Random.Range(m_minAnglesRotation.y, m_maxAnglesRotation.y), Random.Range(m_minAnglesRotation.z, m_maxAnglesRotation.z));
    }

    public float GetScale()
    {
        return Random.Range(m_scaleMin, m_scaleMax);
    }

    public int GetDensity()
    {
        return m_maxDensity;
    }

    [System.Serializable]
    public class AsteroidType
    {
        [SerializeField]
        public int[] m_lodIndex;
        [SerializeField]
        public float m_meshScaleBase;
        [SerializeField]
        public float m_colliderScaleBase;
    }
}
