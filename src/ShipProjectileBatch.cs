/*
 * Each tick from the fixed-update list, collects every registered projectile's ray, runs the rays
 * as one batched Unity raycast job, and hands each projectile its slice of the hits. Work runs in
 * chunks of at most 128 projectiles, matching the preallocated native and managed buffers, with
 * one hit per ray. Projectiles join through RegisterProjectile and leave through RemoveProjectile.
 * The list is copied at the start of each tick, so projectile callbacks can change it without
 * disturbing the loop.
 */
using System.Collections.Generic;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

public class ShipProjectileBatch : JalreFen.Singleton<ShipProjectileBatch>, UpdateList.ManualUpdateable
{
    public class RayInformation
    {
        public Vector3 m_startPos;

        public Vector3 m_direction;

        public float m_maxLength;

        public int m_layerMask;
    }

    public interface IProjectile
    {
        RayInformation DoPreUpdate();

        void DoPostUpdate(RaycastHit[] results, int startIndex, int max);
    }

    /// <summary>
    /// Hits kept per ray. Each projectile reads max results starting at slot × this value.
    /// </summary>
    private static int m_maxHits = 1;

    private static int m_maxProjectiles = 128;

    private List<IProjectile> m_allActiveProjectiles = new List<IProjectile>();

    private NativeArray<RaycastCommand> commands;

    private NativeArray<RaycastHit> results;

    private RaycastHit[] resultsCSharp;

    private RaycastCommand[] commandsCSharp;

    /// <summary>
    /// The buffers are allocated once and persist; OnDestroy disposes the native ones.
    /// </summary>
    private void Awake()
    {
        commandsCSharp = new RaycastCommand[m_maxProjectiles];
        commands = new NativeArray<RaycastCommand>(m_maxProjectiles, Allocator.Persistent, NativeArrayOptions.ClearMemory);
        resultsCSharp = new RaycastHit[m_maxProjectiles * m_maxHits];
        results = new NativeArray<RaycastHit>(m_maxProjectiles * m_maxHits, Allocator.Persistent, NativeArrayOptions.ClearMemory);
    }

    private void OnDestroy()
    {
        commands.Dispose();
        results.Dispose();
    }

    public void RegisterProjectile(IProjectile ip)
    {
        m_allActiveProjectiles.Add(ip);
    }

    public void RemoveProjectile(IProjectile ip)
    {
        m_allActiveProjectiles.Remove(ip);
    }

    private void OnEnable()
    {
        UpdateList.RegisterFixedUpdate(this);
    }

    private void OnDisable()
    {
        UpdateList.DeregisterFixedUpdate(this);
    }

    public void Tick()
    {
        // Works on a snapshot, because projectile callbacks may register or remove projectiles
        // while the loop runs.
        List<IProjectile> projectiles = new List<IProjectile>(m_allActiveProjectiles);
        int count = projectiles.Count;
        if (count <= 0)
        {
            return;
        }
        // With 300 projectiles, chunks start at 0, 128 and 256, and the last one holds 44.
        for (int i = 0; i < count; i += Mathf.Min(m_maxProjectiles, count - i))
        {
            int slot = 0;
            for (int j = i; j < i + Mathf.Min(m_maxProjectiles, count - i) && j < count; j++)
            {
                RayInformation rayInformation = projectiles[j].DoPreUpdate();
                commandsCSharp[slot] = new RaycastCommand(rayInformation.m_startPos, rayInformation.m_direction, rayInformation.m_maxLength, rayInformation.m_layerMask, m_maxHits);
                slot++;
            }
            // Unused slots get zero distance, so commands left from an earlier, larger chunk
            // become zero-length rays.
            for (; slot < m_maxProjectiles; slot++)
            {
                commandsCSharp[slot].distance = 0f;
            }
            commands.CopyFrom(commandsCSharp);
            // The batch is scheduled with at least one command per job and completed at once, so
            // the results are ready on the next line.
            JobHandle handle = RaycastCommand.ScheduleBatch(commands, results, 1, default(JobHandle));
            handle.Complete();
            results.CopyTo(resultsCSharp);
            slot = 0;
            for (int k = i; k < i + Mathf.Min(m_maxProjectiles, count - i) && k < count; k++)
            {
                // The slot restarts at 0 for each chunk, matching the command index filled above.
                projectiles[k].DoPostUpdate(resultsCSharp, slot * m_maxHits, m_maxHits);
                slot++;
            }
        }
    }
}
