/*
 * Picks a mesh index for each asteroid by its distance to the camera: m_meshIndex0 under the first
 * squared distance, m_meshIndex1 under the second, otherwise m_meshIndex2. Asteroids behind the
 * camera plane get -1.
 */
using UnityEngine;
using UnityEngine.Jobs;
using Unity.Jobs;
using Unity.Collections;

public struct GetLodJob : IJobParallelFor
{
    public NativeArray<int> m_asteroidTargetLod;

    [ReadOnly]
    public NativeArray<ActiveAsteroid> m_asteroids;
    
    [ReadOnly]
    public Vector3 m_cameraPosition;
    [ReadOnly]
    public Vector3 m_cameraDirection;
    [ReadOnly]
    public float m_fovDot;
    [ReadOnly]
    public float m_lod1LevelDistSqr;
    [ReadOnly]
    public float m_lod2LevelDistSqr;

    public void Execute(int index)
    {
        ActiveAsteroid asteroid = m_asteroids[index]; 

        // Comput LOD levels here
        Vector3 posDiff = asteroid.m_position - m_cameraPosition;
        float distSqr = posDiff.sqrMagnitude;
        // For example, 1000 units ahead gives 1,000,000, which lies between 562,500 and 3,062,500,
        // so the asteroid takes m_meshIndex1.
        float vectorDot = Vector3.Dot(posDiff , m_cameraDirection);

        int targetCameraLod = asteroid.m_meshIndex2;

        // A non-negative dot means in front of or level with the camera plane.
        if (vectorDot >= 0.0f)
        {
            if (distSqr < m_lod1LevelDistSqr)
            {
                targetCameraLod = asteroid.m_meshIndex0;
            }
            else if (distSqr < m_lod2LevelDistSqr)
            {
                targetCameraLod = asteroid.m_meshIndex1;
            }
        }
        else
        {
            targetCameraLod = -1;
        }

        m_asteroidTargetLod[index] = targetCameraLod;
    }
}
