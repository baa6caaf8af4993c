/*
 * Asset created from the GarvoFen/Shadow Settings menu, holding shadow values: cascade count,
 * distance, two- and four-cascade splits, an on/off switch and resolution.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "GarvoFen/Shadow Settings")]
public class ShadowSettings : ScriptableObject
{
    [SerializeField]
    public int m_numCascades;

    [SerializeField]
    public float m_distances;

    [SerializeField]
    public float m_shadow2Split;

    [SerializeField]
    public Vector3 m_shadow4Split;

    [SerializeField]
    public bool m_enableShadows = true;

    [SerializeField]
    public ShadowResolution m_shadowResolution = ShadowResolution.VeryHigh;
}
