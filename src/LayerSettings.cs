/*
 * Asset, created from the editor menu, that stores an inspector-set LayerMask and returns it.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "GarvoFen/Layer Settings")]
public class LayerSettings : ScriptableObject
{
    [SerializeField] private LayerMask m_layerMask;

    public LayerMask GetLayerMask()
    {
        return m_layerMask;
    }
}
