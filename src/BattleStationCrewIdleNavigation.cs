/*
 * Hands out idle destinations for crew. Walk nodes come from a pool: each is taken at random and
 * returned after use. Congregation areas are picked at random from those with a free slot and an
 * open join window. No slot is booked here; callers book through the area they receive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class BattleStationCrewIdleNavigation : MonoBehaviour
{
	[SerializeField]
	private Transform[] m_walkNodes;

	[SerializeField]
	private BattleStationCongregationArea[] m_congregationAreas;
	private List<Transform> m_availableWalkNodes = new List<Transform>();

	private void Start()
	{
		m_availableWalkNodes.AddRange(m_walkNodes);
	}

	public Transform GetAvailableWalkNode()
    {
		if(m_availableWalkNodes.Count == 0)
        {
			return null;
        }

		// Removing the node reserves it until ReturnWalkNode puts it back; an empty pool yields
		// null.
		int index = UnityEngine.Random.Range(0, m_availableWalkNodes.Count);
		Transform t = m_availableWalkNodes[index];
		m_availableWalkNodes.RemoveAt(index);
		return t;
    }

	public void ReturnWalkNode(Transform t)
    {
		// No duplicate check: a node returned twice can be handed out twice.
		m_availableWalkNodes.Add(t);
    }

	public BattleStationCongregationArea GetValidCongregationArea(Vector3 pos)
    {
		List<BattleStationCongregationArea> validAreas = new List<BattleStationCongregationArea>();
		foreach(var area in m_congregationAreas)
        {
			if (area.HasSlotAvailable() && area.CanJoinCongregate())
			{
				// The test is strict, so a position exactly at the attract radius does not
				// qualify.
				if((area.transform.position - pos).magnitude < area.GetAttractRadius())
				{
					validAreas.Add(area);
				}
			}
		}
		if(validAreas.Count > 0)
        {	
			return validAreas[UnityEngine.Random.Range(0, validAreas.Count)];
        }
		else
        {
			return null;
        }
    }


	/// <summary>
	/// Unlike GetValidCongregationArea, position plays no part here, and only Seated areas qualify.
	/// </summary>
	public BattleStationCongregationArea GetAnyFreeConcgregationArea(bool sittingOnly)
	{
		List<BattleStationCongregationArea> validAreas = new List<BattleStationCongregationArea>();
		foreach (var area in m_congregationAreas)
		{
			if (area.HasSlotAvailable() && area.CanJoinCongregate())
			{

				// we auto joining the congregation only if any are on a seat
				// and only if there are seats available (slots.)
				if (area.GetAnimationStyle() == BattleStationCongregationArea.SlotPositionAnimationStyle.Seated)
				{
					validAreas.Add(area);
				}

			}
		}
		if (validAreas.Count > 0)
		{
			return validAreas[UnityEngine.Random.Range(0, validAreas.Count)];
		}
		else
		{
			return null;
		}
	}

	public Transform[] GetAllWalkNodes()
	{
		return m_walkNodes;
	}

	public BattleStationCongregationArea[] GetAllCongregationSpots()
	{
		return m_congregationAreas;
	}

	public Transform GetRandomWalkTarget()
	{
		// Draws from every node and ignores the pool, so it can return a node another crew member
		// holds.
		return m_walkNodes[UnityEngine.Random.Range(0, m_walkNodes.Length)];
	}
}
