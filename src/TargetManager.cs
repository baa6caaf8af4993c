/*
 * Central registry of ships on both teams, kept in two lists by team, plus a per-type counter for
 * countable ship kinds, filled through RegisterTarget and RemoveTarget. It also tracks
 * spawn-behind points, a running count of active spawners, and the earliest announced incoming
 * time. Each Update derives four music levels from the enemy roster, switching a trigger only when
 * its level changes, and recounts non-drone enemies. About once a second it also groups tagged
 * enemies into up to three k-means clusters on the horizontal plane, read through
 * GetEnemyClustering and GetEnemyClusterCount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TargetManager : JalreFen.Singleton<TargetManager>
{
    [SerializeField]
    private MusicSelectionRuleTriggerName m_fightersPresentLow;
    [SerializeField]
    private MusicSelectionRuleTriggerName m_fightersPresentHigh;
    [SerializeField]
    private MusicSelectionRuleTriggerName m_fightersPresentMid;
    [SerializeField]
    private MusicSelectionRuleTriggerName m_fightersPresentWeird;
    private bool m_currentLowTrigger;
    private bool m_currentHighTrigger;
    private bool m_currentWeirdTrigger;
    private bool m_currentMidTrigger;
    /// <summary>
    /// Three cluster slots, matching the largest k passed to the k-means run.
    /// </summary>
    private Vector3[] m_currentEnemyClusters = new Vector3[3];
    private int[] m_numInCluster = new int[3];
    /// <summary>
    /// Countdown in seconds to the next clustering run. Starting at 1 delays the first run by about
    /// a second, while a frame with no tagged enemies sets it to 0 so the next tagged enemy is
    /// clustered at once.
    /// </summary>
    private float m_timeSinceClustersGenerated = 1f;
    private List<FighterSpawnBehindObject> m_potentialSpawnPoints = new List<FighterSpawnBehindObject>();
    private List<TargetIdentifier> m_allPlayerTeamShips = new List<TargetIdentifier>();
    private List<TargetIdentifier> m_enemyTeamShips = new List<TargetIdentifier>();
    /// <summary>
    /// float.MaxValue means no incoming time has been announced since the last reset.
    /// </summary>
    private float m_incomingTime = float.MaxValue;
    private int m_currentRegisteredWings;
    private int m_numEnemyFightersNonDroneOrTurret;
    private TargetIdentifier m_playerMainShip;
    private int m_activeSpawners;
    /// <summary>
    /// Counts per CountableShipTypeRegister, keyed by the enum's int value; a missing key reads as
    /// zero.
    /// </summary>
    private Dictionary<int, int> m_shipRegisterCounter = new Dictionary<int, int>();

    public TargetIdentifier GetPlayerShip()
    {
        return m_playerMainShip;
    }

    /// <summary>
    /// Counts distinct enemy wings that are attacking or have broken formation, plus boarders
    /// grouped as wings of three. For example, two such wings and seven on-board enemies give 2 +
    /// ceil(7/3) = 5.
    /// </summary>
    public int GetCurrentAttackingWings()
    {
        List<FighterWing> list = new List<FighterWing>();
        foreach (TargetIdentifier current in m_enemyTeamShips)
        {
            FighterWingMember fighterWingMember = current.GetComponent<FighterWingMember>();
            if (fighterWingMember != null && !list.Contains(fighterWingMember.GetFighterWing()) && (fighterWingMember.GetFighterWing().GetFormationState() == FighterWing.WingFormationState.FormedAttacking || fighterWingMember.GetFighterWing().GetFormationState() == FighterWing.WingFormationState.BreakFormation))
            {
                list.Add(fighterWingMember.GetFighterWing());
            }
        }
        int onBoardWings = Mathf.CeilToInt(JalreFen.Singleton<OnBoardTargetManager>.Instance.GetTargetsFor(OnBoardTarget.TargetTeam.EnemyTeam).Count / 3f);
        return list.Count + onBoardWings;
    }

    /// <summary>
    /// Register and Remove calls must be paired; the counter has no floor, so an extra
    /// RemoveActiveSpawner leaves it at or below zero and GetActiveSpawnersRunning false.
    /// </summary>
    public void RegisterActiveSpawner()
    {
        m_activeSpawners++;
    }

    public void RemoveActiveSpawner()
    {
        m_activeSpawners--;
    }

    public bool GetActiveSpawnersRunning()
    {
        return m_activeSpawners > 0;
    }

    /// <summary>
    /// EnemyTeam gets the enemy list and every other value gets the player-team list. The live list
    /// is returned, so changes made by callers alter the registry.
    /// </summary>
    public List<TargetIdentifier> GetTargetList(TargetManager.TargetType tt)
    {
        if (tt != TargetManager.TargetType.PlayerTeam && tt == TargetManager.TargetType.EnemyTeam)
        {
            return m_enemyTeamShips;
        }
        return m_allPlayerTeamShips;
    }

    /// <summary>
    /// Keeps the earliest time reported until ResetIncomingTime; for example, reports of 12, 8 and
    /// 20 leave 8.
    /// </summary>
    public void SetIncomingTime(float timeUniltSpawn)
    {
        m_incomingTime = Mathf.Min(timeUniltSpawn, m_incomingTime);
    }

    public float GetIncomingTime()
    {
        return m_incomingTime;
    }

    public void ResetIncomingTime()
    {
        m_incomingTime = float.MaxValue;
    }

    /// <summary>
    /// Enemies flagged as fleeing at mid distance are not counted as active.
    /// </summary>
    public int GetNumActiveEnemies()
    {
        int count = 0;
        foreach (TargetIdentifier current in m_enemyTeamShips)
        {
            if (!current.IsFleeingMidDistance())
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns a point only about one time in five, and then only one whose distance to the player
    /// ship is under its own GetMinDist. Otherwise it returns null, which callers must handle.
    /// </summary>
    public FighterSpawnBehindObject GetPotentialSpawnPoint()
    {
        Vector3 shipPosition = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position;
        if (UnityEngine.Random.Range(0f, 1f) > 0.8f)
        {
            List<FighterSpawnBehindObject> list = new List<FighterSpawnBehindObject>();
            foreach (FighterSpawnBehindObject current in m_potentialSpawnPoints)
            {
                if ((shipPosition - current.transform.position).magnitude < current.GetMinDist())
                {
                    list.Add(current);
                }
            }
            if (list.Count > 0)
            {
                return list[UnityEngine.Random.Range(0, list.Count)];
            }
            return null;
        }
        return null;
    }

    public void RegisterSpawnBehind(FighterSpawnBehindObject fsbo)
    {
        m_potentialSpawnPoints.Add(fsbo);
    }

    public void RemoveSpawnBehind(FighterSpawnBehindObject fsbo)
    {
        m_potentialSpawnPoints.Remove(fsbo);
    }

    /// <summary>
    /// Registering the same target twice adds it twice and counts its type twice; type None is
    /// never counted.
    /// </summary>
    public void RegisterTarget(TargetIdentifier target)
    {
        if (target.GetTargetType() == TargetManager.TargetType.EnemyTeam)
        {
            m_enemyTeamShips.Add(target);
        }
        else
        {
            m_allPlayerTeamShips.Add(target);
        }
        TargetManager.CountableShipTypeRegister registerType = target.GetRegisterType();
        if (registerType != TargetManager.CountableShipTypeRegister.None)
        {
            int count = 0;
            m_shipRegisterCounter.TryGetValue((int)registerType, out count);
            m_shipRegisterCounter[(int)target.GetRegisterType()] = count + 1;
        }
    }

    /// <summary>
    /// The player's main ship joins the player-team list but is not type-counted.
    /// </summary>
    public void RegisterPlayerShip(TargetIdentifier target)
    {
        m_allPlayerTeamShips.Add(target);
        m_playerMainShip = target;
    }

    /// <summary>
    /// List.Remove drops one occurrence only, and the type count is decremented even for a target
    /// that was never registered, so it can go negative.
    /// </summary>
    public void RemoveTarget(TargetIdentifier target)
    {
        if (target.GetTargetType() == TargetManager.TargetType.EnemyTeam)
        {
            m_enemyTeamShips.Remove(target);
        }
        else
        {
            m_allPlayerTeamShips.Remove(target);
        }
        TargetManager.CountableShipTypeRegister registerType = target.GetRegisterType();
        if (registerType != TargetManager.CountableShipTypeRegister.None)
        {
            int count = 0;
            m_shipRegisterCounter.TryGetValue((int)registerType, out count);
            m_shipRegisterCounter[(int)target.GetRegisterType()] = count - 1;
        }
    }

    public int GetNumOfCountableType(TargetManager.CountableShipTypeRegister type)
    {
        int result = 0;
        m_shipRegisterCounter.TryGetValue((int)type, out result);
        return result;
    }

    public int GetNumNonDroneEnemies()
    {
        return m_numEnemyFightersNonDroneOrTurret;
    }

    private void Update()
    {
        bool lowTrigger = false;
        bool highTrigger = false;
        bool midTrigger = false;
        bool weirdTrigger = false;
        // Music levels from the enemy count: low at 1 or more, mid above 4, and high at 14 or
        // more, or at 8 or more when the difficulty adjust is not negative. For example, 9 enemies
        // with an adjust of -0.2 raise low and mid but not high.
        if (m_enemyTeamShips.Count >= 1)
        {
            lowTrigger = true;
            if (m_enemyTeamShips.Count >= 14 || (m_enemyTeamShips.Count >= 8 && JalreFen.Singleton<BalanceReactionState>.Instance.GetDifficultyAdjust() >= 0f))
            {
                highTrigger = true;
            }
            if (m_enemyTeamShips.Count > 4)
            {
                midTrigger = true;
            }
        }
        int nonStandardCount = 0;
        // Recomputed from zero each frame: one per non-drone enemy plus 9 more per mothership, so
        // a non-drone mothership counts as 10.
        m_numEnemyFightersNonDroneOrTurret = 0;
        foreach (TargetIdentifier current in m_enemyTeamShips)
        {
            if (current.IsNonStandard())
            {
                nonStandardCount++;
            }
            if (!current.IsDrone())
            {
                m_numEnemyFightersNonDroneOrTurret++;
            }
            if (current.IsMothership())
            {
                m_numEnemyFightersNonDroneOrTurret += 9;
            }
        }
        // The weird level needs three or more non-standard enemies at once.
        if (nonStandardCount >= 3)
        {
            weirdTrigger = true;
        }
        // Each trigger is sent only when its level flips, so the music system gets one Trigger for
        // each Untrigger.
        if (lowTrigger != m_currentLowTrigger)
        {
            m_currentLowTrigger = lowTrigger;
            if (lowTrigger)
            {
                JalreFen.Singleton<MusicSelectionRules>.Instance.Trigger(m_fightersPresentLow);
            }
            else
            {
                JalreFen.Singleton<MusicSelectionRules>.Instance.Untrigger(m_fightersPresentLow);
            }
        }
        if (highTrigger != m_currentHighTrigger)
        {
            m_currentHighTrigger = highTrigger;
            if (highTrigger)
            {
                JalreFen.Singleton<MusicSelectionRules>.Instance.Trigger(m_fightersPresentHigh);
            }
            else
            {
                JalreFen.Singleton<MusicSelectionRules>.Instance.Untrigger(m_fightersPresentHigh);
            }
        }
        if (midTrigger != m_currentMidTrigger)
        {
            m_currentMidTrigger = midTrigger;
            if (midTrigger)
            {
                JalreFen.Singleton<MusicSelectionRules>.Instance.Trigger(m_fightersPresentMid);
            }
            else
            {
                JalreFen.Singleton<MusicSelectionRules>.Instance.Untrigger(m_fightersPresentMid);
            }
        }
        if (weirdTrigger != m_currentWeirdTrigger)
        {
            m_currentWeirdTrigger = weirdTrigger;
            if (weirdTrigger)
            {
                JalreFen.Singleton<MusicSelectionRules>.Instance.Trigger(m_fightersPresentWeird);
            }
            else
            {
                JalreFen.Singleton<MusicSelectionRules>.Instance.Untrigger(m_fightersPresentWeird);
            }
        }
        // Only enemies for which IsTagged holds are gathered for clustering.
        List<TargetIdentifier> taggedShips = new List<TargetIdentifier>();
        int taggedCount = 0;
        foreach (TargetIdentifier current2 in m_enemyTeamShips)
        {
            if (current2.IsTagged())
            {
                taggedCount++;
                taggedShips.Add(current2);
            }
        }
        if (taggedCount > 0)
        {
            this.m_timeSinceClustersGenerated -= Time.deltaTime;
            if (this.m_timeSinceClustersGenerated < 0f)
            {
                // Only x and z feed the clustering, so clusters form on the horizontal plane;
                // heights are averaged in afterwards.
                double[,] xy = new double[taggedCount, 2];
                for (int i = 0; i < taggedCount; i++)
                {
                    Vector3 position = taggedShips[i].transform.position;
                    xy[i, 0] = position.x;
                    xy[i, 1] = position.z;
                }
                alglib.clusterizerstate s;
                alglib.clusterizercreate(out s);
                // Distance type 2 selects Euclidean distance in alglib, and the k-means limits are
                // 2 restarts with at most 4 iterations each.
                alglib.clusterizersetpoints(s, xy, 2);
                alglib.clusterizersetkmeanslimits(s, 2, 4);
                // k is capped at 3 by the cluster slots and at the number of tagged ships; for
                // example, two tagged ships give k 2 and leave slot 2 zeroed below.
                int clusterCount = Mathf.Min(3, taggedCount);
                alglib.clusterizerrunkmeans(s, clusterCount, out alglib.kmeansreport rep);
                // Termination type 1 marks a successful run; on any other result the previous
                // clusters are kept and only the countdown is reset.
                if (rep.terminationtype == 1)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        if (j >= clusterCount)
                        {
                            this.m_currentEnemyClusters[j] = Vector3.zero;
                            this.m_numInCluster[j] = 0;
                            continue;
                        }
                        // rep.c holds one row per centre with x and z columns; y starts at zero
                        // and is then used as a running sum of member heights.
                        this.m_currentEnemyClusters[j] = new Vector3((float)rep.c[j, 0], 0f, (float)rep.c[j, 1]);
                        // Draws a vertical yellow marker through each centre, visible in the Scene
                        // view.
                        Debug.DrawLine(new Vector3((float)rep.c[j, 0], -400f, (float)rep.c[j, 1]), new Vector3((float)rep.c[j, 0], 400f, (float)rep.c[j, 1]), Color.yellow);
                        this.m_numInCluster[j] = 0;
                    }
                    int[] cidx = rep.cidx;
                    for (int k = 0; k < taggedCount; k++)
                    {
                        // Guards the slot index, so an assignment outside the three slots is
                        // skipped.
                        if (cidx[k] >= 0 && cidx[k] < 3)
                        {
                            this.m_numInCluster[cidx[k]]++;
                            this.m_currentEnemyClusters[cidx[k]].y = this.m_currentEnemyClusters[cidx[k]].y + taggedShips[k].transform.position.y;
                        }
                    }
                    // Turns each summed height into the mean of its members; for example, heights
                    // 10 and 30 in one cluster give y 20, and empty clusters keep y 0.
                    for (int l = 0; l < 3; l++)
                    {
                        if (this.m_numInCluster[l] > 0)
                        {
                            this.m_currentEnemyClusters[l].y = this.m_currentEnemyClusters[l].y / (float)this.m_numInCluster[l];
                        }
                    }
                }
                // Resets the countdown to one second after every attempt, successful or not.
                this.m_timeSinceClustersGenerated = 1f;
                return;
            }
        }
        else
        {
            // With no tagged enemies all slots are cleared at once, so readers see zero counts
            // immediately.
            for (int m = 0; m < 3; m++)
            {
                this.m_currentEnemyClusters[m] = Vector3.zero;
                this.m_numInCluster[m] = 0;
            }
            this.m_timeSinceClustersGenerated = 0f;
        }
    }

    /// <summary>
    /// Both getters return the live three-slot arrays, which Update rewrites in place; a slot with
    /// a count of 0 holds no cluster.
    /// </summary>
    public Vector3[] GetEnemyClustering()
    {
        return m_currentEnemyClusters;
    }

    public int[] GetEnemyClusterCount()
    {
        return m_numInCluster;
    }

    /// <summary>
    /// Values are cast to int for the counter dictionary, and None marks targets that are not
    /// counted.
    /// </summary>
    public enum CountableShipTypeRegister
    {
        None,
        Docker,
        DroneCarrier,
        Mothership,
        Hacker,
        Champion
    }

    public enum TargetType
    {
        PlayerTeam,
        EnemyTeam
    }
}
