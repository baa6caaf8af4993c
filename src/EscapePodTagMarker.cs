/*
 * Each frame, while the escape pod station has an occupant, sets the tag label to that crew
 * member's second name.
 */
using UnityEngine;

public class EscapePodTagMarker : MonoBehaviour {
    [SerializeField]
    private TaggableItem m_item;

    [SerializeField]
    private EscapePodStation m_station;

    private void Update() {
        if (m_station.GetOccupiedBy() != null) {
            m_item.SetText(m_station.GetOccupiedBy().GetCrewMemberData().GetSecondName());
        }
    }
}
