/*
 * Links an area's scene object to its AreaData and holds that scene's settings.
 * CommitSkyboxSettings pushes skybox, ambient intensity and fog into the global RenderSettings.
 * Hyperspace waypoints are registered and then looked up by target area. The asteroid grid and
 * black hole are optional, and each check, spawn or tear-down first tests them for null. A music
 * hint set at runtime takes the place of the area's authored hint.
 */
using System.Collections.Generic;
using UnityEngine;

public class AreaInformation : MonoBehaviour
{
    [SerializeField]
    private AreaData m_area;
    [SerializeField]
    private Vector3[] m_centralPoints = new[] { Vector3.zero };

    [SerializeField]
    private List<HyperspaceWaypoint> m_waypoints;

    [SerializeField]
    private Material m_skyboxMaterial;
    [SerializeField]
    private int m_skyBoxRotation;
    [SerializeField]
    private Color m_fogColor;
    [SerializeField]
    private float m_skyboxIntensityMultiplier = 2.0f;

    [SerializeField]
    private AsteroidBeltGrid m_asteroidGrid;

    [SerializeField]
    private BlackHoleGravitation m_blackHole;

    [SerializeField]
    private GameObject m_environmentalObject;

    public void CommitSkyboxSettings()
    {
        // A copy is made so setting _Rotation leaves the shared material asset unchanged; each
        // call makes a new copy.
        var materialInstance = Instantiate(m_skyboxMaterial);
        materialInstance.SetFloat("_Rotation", m_skyBoxRotation);
        RenderSettings.skybox = materialInstance;
        RenderSettings.ambientIntensity = m_skyboxIntensityMultiplier;
        RenderSettings.fogColor = m_fogColor;
        // Recomputes ambient lighting from the new skybox, which would otherwise keep lighting
        // from the previous one.
        DynamicGI.UpdateEnvironment();
    }

    /// <summary>
    /// Once set, the override stays for this component; nothing in the class clears it.
    /// </summary>
    private bool m_shouldOverrideMusicTypeHint;
    private AreaData.AreaMusicTypeHint m_overrideMusicTypeHint;

    public void SetMusicTypeHintOverride(AreaData.AreaMusicTypeHint hint)
    {
        m_shouldOverrideMusicTypeHint = true;
        m_overrideMusicTypeHint = hint;
    }

    public AreaData.AreaMusicTypeHint GetMusicTypeHint()
    {
        if(m_shouldOverrideMusicTypeHint)
        {
            return m_overrideMusicTypeHint;
        }
        return m_area.GetMusicTypeHint();
    }

    public bool HasAsteroids()
    {
        return m_asteroidGrid != null;
    }

    public bool HasBlackHole()
    {
        return m_blackHole != null;
    }

    public bool IsPlayerInAsteroids()
    {
        // Both conditions are needed: the grid must exist and report a density count above zero.
        return m_asteroidGrid != null && m_asteroidGrid.GetCurrentDensityCount() > 0;
    }

    private void OnDrawGizmos()
    {
        foreach(var p in m_centralPoints)
        {
            Gizmos.DrawWireSphere(p, 64f);
        }
    }

    public Vector3[] GetCentralPoint()
    {
        return m_centralPoints;
    }

    public AreaData GetAreaData()
    {
        return m_area;
    }

    public GameObject GetMainEnvironmentalObject()
    {
        return m_environmentalObject;
    }

    public BlackHoleGravitation GetGravitationalAnomaly()
    {
        return m_blackHole;
    }

    /// <summary>
    /// Compares target areas by reference and returns the first match, or null when none matches.
    /// </summary>
    public HyperspaceWaypoint FindWaypoint(AreaData targetArea)
    {
        foreach(var waypoint in m_waypoints)
        {
            if(waypoint.GetTargetArea() == targetArea)
            {
                return waypoint;
            }
        }
        return null;
    }

    public void SpawnObjects()
    {
        if (m_asteroidGrid != null)
        {
            m_asteroidGrid.SpawnAsteroids();
        }
    }

    public void TearDown()
    {
        if (m_asteroidGrid != null)
        {
            m_asteroidGrid.TearDown();
        }
    }

    public void SetAreaData(AreaData data)
    {
        m_area = data;
    }

    public void EnsureWaypointRegistered(HyperspaceWaypoint wp)
    {
        if(m_waypoints == null)
        {
            m_waypoints = new List<HyperspaceWaypoint>();
        }
        if(!m_waypoints.Contains(wp))
        {
            m_waypoints.Add(wp);
        }
        // The waypoint is renamed even if already registered, so its target area must be set
        // before this call.
        wp.name = "HyperSpaceWaypoint_" + wp.GetTargetArea().name;
    }
}
