/*
 * Grenade detonation that starts fires on the ship's tactical grid. It lights the square under the
 * grenade at once, then picks random squares that are accessible, within m_radius and in line of
 * sight of that square. An ember arcs to each picked square and lights a fire where it lands.
 * Positions are handled in the ship's nav-mesh local space, so embers stay correct while the ship
 * moves. Each ember runs as a coroutine on this component, so it only completes while this object
 * stays active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnBoardGrenadeDetonation_Fire : IOnBoardGrenadeDetonation
{
    [SerializeField] private int m_minFiresToSpawn;

    [SerializeField] private int m_maxFiresToSpawn;

    [SerializeField] private int m_radius;

    [SerializeField] private GameObject m_emberPrefab;

    [SerializeField] private float m_emberFlyTime;

    [SerializeField] private float m_maxEmberHeight;

    public override void Detonate(DamageInformation.DamageTeam team)
    {
        Vector3 localPosition = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(transform.position);

        // Flattens the point to the deck plane before the grid lookup and the radius tests.
        localPosition.y = 0;

        OnBoardCombatShipTacticalGrid.ShipGridSquare originSquare = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquare(localPosition);

        List<OnBoardCombatShipTacticalGrid.ShipGridSquare> options = new List<OnBoardCombatShipTacticalGrid.ShipGridSquare>();
        // Candidates come only from the origin square's line-of-sight list. Each is kept only if
        // its centre is within m_radius of the grenade and the square is accessible.
        foreach (Vector2Int gridSquare in originSquare.m_lineOfSightToThisPositions)
        {
            OnBoardCombatShipTacticalGrid.ShipGridSquare square = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquare(gridSquare.x, gridSquare.y);

            if (Vector3.Distance(localPosition, square.m_shipLocalCentrePosition) <= m_radius)
            {
                if (square.m_accessible)
                {
                    options.Add(square);
                }
            }
        }

        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager().SpawnFire(originSquare.m_gridX, originSquare.m_gridZ);


        // Starts at 1 because the origin fire counts as one. The integer Random.Range excludes its
        // maximum and is rolled again on every test, so the fire count varies within the range.
        // For example, with a 3 to 5 range and every roll coming up 4, there are three embers plus
        // the origin fire. The loop also stops early once the candidates run out.
        for (int i = 1; options.Count > 0 && i < Random.Range(m_minFiresToSpawn, m_maxFiresToSpawn); i++)
        {
            int index = Random.Range(0, options.Count);

            OnBoardCombatShipTacticalGrid.ShipGridSquare square = options[index];

            StartCoroutine(IgniteSquare(square, originSquare));

            // Removing the picked square stops two embers from landing on the same square.
            options.RemoveAt(index);
        }
    }

    private IEnumerator IgniteSquare(OnBoardCombatShipTacticalGrid.ShipGridSquare toSquare, OnBoardCombatShipTacticalGrid.ShipGridSquare fromSquare)
    {
        GameObject ember = Instantiate(m_emberPrefab);

        ember.transform.parent = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform;

        ember.transform.position = transform.position;

        Vector3 direction = toSquare.m_shipLocalCentrePosition - fromSquare.m_shipLocalCentrePosition;

        float yaw = Mathf.Atan2(direction.x, direction.z);

        // Half the distance between the two square centres; it is the horizontal reach of the arc
        // on each side of the midpoint.
        float yRange = 0.5f * direction.magnitude;

        float yOffset = m_maxEmberHeight;

        float timer = 0.0f;
        while (timer < m_emberFlyTime)
        {
            // The ember spends its first frame at the grenade's world position and starts
            // following the arc on the next frame.
            yield return null;

            timer += Time.deltaTime;

            // The angle sweeps from π down to 0 over the flight. Its cosine carries the ember from
            // the origin centre to the target centre through the midpoint, and its sine lifts it
            // up to m_maxEmberHeight and back down. At half time the angle is π/2, so the ember
            // sits above the midpoint at full height.
            float angle = Mathf.PI * (1 - (timer / m_emberFlyTime));

            float circleRadius = yRange * Mathf.Cos(angle);

            Vector3 localOffset = new Vector3(circleRadius * Mathf.Sin(yaw), yOffset * Mathf.Sin(angle), circleRadius * Mathf.Cos(yaw)) + (0.5f * direction);

            // The offset is in ship-local axes, so it is rotated by the ship's rotation before
            // being added to the origin square's world position.
            ember.transform.position = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().NavMeshPointToWorld(fromSquare.m_shipLocalCentrePosition) + JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.rotation * localOffset;
        }

        // Snaps the ember to the target centre, since the last frame's timer can pass
        // m_emberFlyTime. The fire is then spawned and the ember destroyed.
        ember.transform.position = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().NavMeshPointToWorld(toSquare.m_shipLocalCentrePosition);

        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager().SpawnFire(toSquare.m_gridX, toSquare.m_gridZ);

        Destroy(ember);
    }
}
