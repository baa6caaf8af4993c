/*
 * Spawns one drone per locator transform and tracks them for recall and rejoin. Awake fills the
 * swarm through RegenerateDrones, where each drone is parented to a locator, linked to this host
 * and added to one shared FighterWing. CleanUpList prunes destroyed drones from the member list
 * before lookups, and a drone's list position decides which locator it rejoins.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwarmHostController : MonoBehaviour
{
    FighterWing m_thisWing = new FighterWing();

	void Awake () {
        RegenerateDrones();
	}

    public void RegenerateDrones()
    {
        // Null entries count here too, since only CleanUpList removes destroyed drones. The new
        // drone takes the locator at the current count.
        while (m_currentSwarmMembers.Count < m_swarmLocators.Length)
        {
            GameObject obj = Instantiate(m_dronePrefab);
            obj.transform.parent = m_swarmLocators[m_currentSwarmMembers.Count];
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            obj.GetComponent<SwarmMember>().SetHost(this);
            obj.GetComponent<FighterWingMember>().AddToWing(m_thisWing);
            m_currentSwarmMembers.Add(obj);
        }
    }

    public SoftCollider GetSoftCollider()
    {
        return m_softCollider;
    }

    void CleanUpList()
    {
        // Nulls are gathered first because removing from the list inside its own foreach would
        // throw.
        List<GameObject> toRemove = new List<GameObject>();
        foreach (GameObject member in m_currentSwarmMembers)
        {
            if (member == null)
            {
                toRemove.Add(member);
            }
        }

        foreach (GameObject member in toRemove)
        {
            m_currentSwarmMembers.Remove(member);
        }
    }

    public Transform GetReJoinTransformFor(SwarmMember sw)
    {
        CleanUpList();

        // Stays 0 when sw is not found, so an unknown drone gets the first locator. Positions
        // shift after pruning: with drone 1 of 3 destroyed, drone 2 becomes index 1 and rejoins at
        // locator 1.
        int index = 0;
        for (int i = 0; i < m_currentSwarmMembers.Count; i++)
        {
            if (m_currentSwarmMembers[i].GetComponent<SwarmMember>() == sw)
            {
                index = i;
            }
        }
        return m_swarmLocators[index];
    }

    public TargetIdentifier GetTargetIdentifier()
    {
        return m_targetIdentifier;
    }

    public bool IsRecalling()
    {
        return m_isRecalling;
    }

    public void SetRecalling(bool recalling)
    {
        m_isRecalling = recalling;
    }

    public List<GameObject> GetAllSwarmMembers()
    {
        CleanUpList();
        return m_currentSwarmMembers;
    }

    List<GameObject> m_currentSwarmMembers = new List<GameObject>();
    bool m_isRecalling;


    [SerializeField]
    Transform[] m_swarmLocators;

    [SerializeField]
    TargetIdentifier m_targetIdentifier;

    [SerializeField]
    SoftCollider m_softCollider;

    [SerializeField]
    GameObject m_dronePrefab;
}
