/*
 * Applies radiation damage every frame to every crew member the crew spawner lists, at m_strength
 * per second scaled by frame time, with no distance falloff.
 */
using UnityEngine;

/// <summary>
/// This script is responsible for giving all the crew constant radiation damage
/// </summary>
public class AreaRadiationSource : MonoBehaviour
{
    [SerializeField]
    private float m_strength = 1.0f;
    [SerializeField]
    private bool m_damageEnabled = true;

    public void SetDamageEnabled(bool enabled) { m_damageEnabled = enabled; }
    public void SetStrength(float strength) { m_strength = strength; }

    private void Update()
    {
        // A strength of zero or less, or disabled damage, stops all damage.
        if ( m_strength > 0.0f && m_damageEnabled )
        {
            foreach ( var crew in ContextControl.Instance.GetCrewSpawner().GetAllCrew() )
            {
                crew.GetHealthState().DoRadiationDamage(m_strength * Time.deltaTime);
            }            
        }
    }
}
