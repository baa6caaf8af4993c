/*
 * Damages characters inside a sphere trigger; damage falls off linearly from full strength at the
 * centre to zero at the radius. Trigger enter and exit keep the list of affected characters. Tick,
 * run through UpdateList while the component is enabled, applies the damage and switches particle
 * emission on or off to match whether damage is active.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A radiation source which damages the crew in its area so control crew positioning
/// </summary>
public class RadiationSource : MonoBehaviour, UpdateList.ManualUpdateable
{
    [SerializeField]
    private     bool        m_isShipInternalSource;
    [SerializeField]
    private     SphereCollider m_sphereCollider;
    [SerializeField]
    private     float       m_radius;
    [SerializeField]
    private     float       m_strength = 1.0f;
    [SerializeField]
    private     bool        m_damageEnabled = true;
    [SerializeField]
    private     ParticleSystem      m_particleSystem;

    private     List<CharacterAvatar>   m_currentlyAffectedCharacters = new List<CharacterAvatar>();
    private     bool        m_particlesEnabled;

    private void Start()
    {
        // The particle start size is the sphere's diameter so the effect matches the collider.
        // Emission starts off until Tick turns it on.
        m_sphereCollider.radius = m_radius;
        var prop = m_particleSystem.emission;
        var pMain = m_particleSystem.main;
        pMain.startSize = m_radius * 2.0f;
        prop.enabled = false;
    }

    public void SetRadius( float radius )
    {
        m_radius = radius;
        m_sphereCollider.radius = radius;
        var pMain = m_particleSystem.main;
        pMain.startSize = m_radius * 2.0f;
    }

    public void SetDamageEnabled(bool enabled) { m_damageEnabled = enabled; }
    public void SetStrength(float strength) { m_strength = strength; }
    
    public void OnTriggerEnter(Collider other)
    {
        var trigger = other.GetComponent<CharacterTrigger>();
        if ( trigger != null )
        {
            var character = trigger.GetCharacterAvatar();
            if ( character != null  )
            {
                m_currentlyAffectedCharacters.Add(character);
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        var trigger = other.GetComponent<CharacterTrigger>();
        if (trigger != null)
        {
            var character = trigger.GetCharacterAvatar();
            if (character != null)
            {
                // List.Remove takes out one matching entry, so each enter needs a matching exit.
                m_currentlyAffectedCharacters.Remove(character);
            }
        }
    }

    private void OnEnable()
    {
        UpdateList.RegisterUpdate(this);
    }

    private void OnDisable()
    {
        UpdateList.DeregisterUpdate(this);
    }


    public void Tick()
    {
        if (m_strength > 0.0f && m_damageEnabled)
        {
            // m_particlesEnabled makes sure the emission module is written only when the state
            // changes.
            if ( !m_particlesEnabled )
            {
                var prop = m_particleSystem.emission;
                prop.enabled = true;

                m_particlesEnabled = true;
            }

            // Characters destroyed while inside never trigger an exit, so destroyed references are
            // pruned before they are used.
            m_currentlyAffectedCharacters.RemoveAll( v => v == null );

            foreach (CharacterAvatar crew in m_currentlyAffectedCharacters)
            {
                var distFromCentreVec = crew.transform.position - transform.position;
                // At its maximum it deals a unit, and reduces to 0 at radius
                var distFade = Mathf.Clamp01(1.0f - distFromCentreVec.magnitude / m_radius);
                crew.GetHealthState().DoRadiationDamage(distFade*Time.deltaTime* m_strength);
            }
        }
        else
        {
           if ( m_particlesEnabled )
            {
                var prop = m_particleSystem.emission;
                prop.enabled = false;

                m_particlesEnabled = false;
            }
        }
    }

}
