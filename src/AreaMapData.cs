/*
 * Editor-created asset holding the map's starting area and its environmental bodies;
 * GetAllEnvironmentalBodies returns the stored array itself.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Area Map Data")]
public class AreaMapData : ScriptableObject
{
    [SerializeField] private AreaData m_startingArea = null;
    [SerializeField] private AreaEnvironmentalBody[] m_environmentalBodies = null;

    public AreaData GetStartingArea() { return m_startingArea; }

    public AreaEnvironmentalBody[] GetAllEnvironmentalBodies() { return m_environmentalBodies; }
}
