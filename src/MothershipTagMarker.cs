using GarvoFen;
using UnityEngine;

/// <summary>
/// Holds serialized references to a tag UI marker and a scaling health bar.
/// </summary>
public class MothershipTagMarker : MonoBehaviour {
    [SerializeField]
    private TaggableUIMarker m_uiMarker;

    [SerializeField]
    private ScalingProgressBar m_healthBar;

    private void Update() {
    }
}
