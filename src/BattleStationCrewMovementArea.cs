/*
 * Holds inspector-set transforms for a crew movement area: starting positions, walk positions, an
 * optional focus point and a free-walk flag, each returned by a plain getter.
 */
using UnityEngine;

public class BattleStationCrewMovementArea : MonoBehaviour
{
    [SerializeField] Transform[] m_startingPositions = null;
    [SerializeField] Transform[] m_walkPositions = null;

    [SerializeField] bool m_freeWalk = false;
    [SerializeField] Transform m_focusPosition = null;

    public Transform[] GetStartingPositions()
    {
        return m_startingPositions;
    }

    public Transform[] GetWalkPositions()
    {
        return m_walkPositions;
    }

    public Transform GetFocusPosition()
    {
        return m_focusPosition;
    }

    public bool IsFreeWalk()
    {
        return m_freeWalk;
    }
}
