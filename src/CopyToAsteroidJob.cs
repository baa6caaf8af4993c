/*
 * Runs once per entry of the asteroid transform access array, whose index matches the asteroid
 * index. Only asteroids in fully simulated squares copy their physics object's position and
 * rotation into their render matrix.
 */
using UnityEngine;
using UnityEngine.Jobs;
using Unity.Jobs;
using Unity.Collections;

public struct CopyToAsteroidJob : IJobParallelForTransform
{
    public NativeArray<ActiveAsteroid> m_asteroids;

    public NativeArray<Matrix4x4> m_asteroidPositions;
    [ReadOnly]
    public NativeArray<AsteroidBeltGridSquare> m_gridSquares;

    public void Execute(int index, TransformAccess transform)
    {
        ActiveAsteroid asteroid = m_asteroids[index];
        if (m_gridSquares[asteroid.m_beltGridIndex].m_isFullSim != 0)
        {
            m_asteroidPositions[index] = asteroid.SetPosition(transform.position, transform.rotation);
            // Written back so that changes SetPosition makes to the copy persist.
            m_asteroids[index] = asteroid;
        }
    }
}
