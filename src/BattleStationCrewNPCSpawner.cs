/*
 * Spawns background characters onto the idle walk nodes and congregation spots, putting each on
 * its own node and giving it an idle instruction. The behaviour flags pick the idle type: the
 * phasmid flag wins over the dog flag. With neither flag set, each avatar is dressed from fresh
 * captain-role crew data, and the first m_numSittingOnly of them only sit. Spawn runs from Start.
 */
using System.Collections.Generic;
using UnityEngine;
using JalreFen;

public class BattleStationCrewNPCSpawner : Singleton<BattleStationCrewSpawner>
{
    [SerializeField] GameObject m_prefabToSpawn = null;
    [SerializeField] NavMeshArea m_navMeshArea = null;
    [SerializeField] BattleStationCrewIdleNavigation m_idleNavigation = null;
    [SerializeField] int m_numNPCs = 0;
    [SerializeField] int m_numSittingOnly = 0;

    [SerializeField] bool m_usePhasmidBehaviour = false;
    [SerializeField] bool m_useDogBehaviour = false;

    // Start is called before the first frame update
    void Start()
    {
        Spawn();
    }

    public void Spawn()
    {
        // Walk nodes come first, then every congregation spot's nodes, forming the pool of free
        // spots.
        List<Transform> allSpotsToSpawn = new List<Transform>(m_idleNavigation.GetAllWalkNodes());

        foreach (BattleStationCongregationArea eachCongregationArea in m_idleNavigation.GetAllCongregationSpots())
        {
            allSpotsToSpawn.AddRange(eachCongregationArea.GetAllNodes());
        }

        // Caps the count at the number of nodes; the cap is taken once, before the list
        // shrinks.
        int numToSpawn = Mathf.Min(m_numNPCs, allSpotsToSpawn.Count);
        for (int i = 0; i < numToSpawn; i++)
        {
            // A new captain-role crew record is made on every pass, but only the final else branch
            // applies it to the avatar.
            CrewMemberData memberData = new CrewMemberData(CrewRoleCatalogue.Instance.GetCrewRole("CrewRole_Captain"));

            CharacterAvatar spawnedAvatar = Object.Instantiate(m_prefabToSpawn, transform).GetComponent<CharacterAvatar>();
            // find a free spot

            int spotToUse = i % allSpotsToSpawn.Count;

            // i % count stays in range as the list shrinks by one each pass. With spots A, B, C:
            // i=0 takes A, i=1 takes index 1 of [B, C], which is C, and i=2 takes B.
            Transform spotNode = allSpotsToSpawn[spotToUse];

            // Removing the used spot keeps two NPCs from sharing a node.
            allSpotsToSpawn.RemoveAt(spotToUse);

            spawnedAvatar.GetMovementController().WarpToPosition(spotNode.position, spotNode.rotation);

            if(m_usePhasmidBehaviour)
            {
                spawnedAvatar.GetMovementController().SetNavMeshArea(m_navMeshArea);
                spawnedAvatar.GetInstructionRunner().QueueAction(new CharacterInstructionDoPhasmidIdle(spawnedAvatar, m_idleNavigation, m_navMeshArea), true);
            }
            else if(m_useDogBehaviour)
            {
                spawnedAvatar.GetMovementController().SetNavMeshArea(m_navMeshArea);
                spawnedAvatar.GetInstructionRunner().QueueAction(new CharacterInstructionDoDogIdle(spawnedAvatar, m_idleNavigation, m_navMeshArea), true);
            }
            else
            {
                spawnedAvatar.SetUpFromMemberData(memberData);
                spawnedAvatar.GetMovementController().SetNavMeshArea(m_navMeshArea);

                // Indices below m_numSittingOnly get the sit-only idle. With a value of 2, NPCs 0
                // and 1 sit and the rest get the regular battle-station idle.
                if (i < m_numSittingOnly)
                {
                    spawnedAvatar.GetInstructionRunner().QueueAction(new CharacterInstructionDoBattleStationIdleSitOnly(spawnedAvatar, m_idleNavigation, m_navMeshArea), true);
                }
                else
                {
                    spawnedAvatar.GetInstructionRunner().QueueAction(new CharacterInstructionDoBattleStationIdle(spawnedAvatar, m_idleNavigation, m_navMeshArea), true);
                }
            }
        }
    }
}
