/*
 * Gives a non-player fighter its own armour health pool layered over its main hull. DoDirectDamage
 * drains the plating and plays hit effects and audio until the plating is empty; after that, hits
 * go straight to the main hull damageable. Update turns each fall in normalised plating health
 * into detachments of random plating parts. Each part is released through a pre-made helper at its
 * own local offset, and its renderers are removed from the flash manager. The parts, their offsets
 * and the helper cache are consumed in step.
 */
using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;

/// <summary>
/// A variant of HullArmourPlatingDestroyable that attaches to the outside of a fighter ship model, coating it with plating that detaches when inflicted damage
/// </summary>
public class HullArmourPlatingNonPlayerShip : DamageableCollider
{
    [SerializeField]
    private GameObject[] m_destroyableParts;
    [SerializeField]
    private GameObject m_detachFromPoint;
    [SerializeField]
    private GameObject m_reparentDetachPrefab;
    [SerializeField]
    private FlashManager m_flashManager;
    [SerializeField]
    private DamageFlash m_damageFlash;
    /// <summary>
    /// Full plating health. GetHealthNormalised and Update both divide by this value.
    /// </summary>
    [SerializeField]
    private float m_startingHealth;
    [SerializeField, AudioEventName]
    private string m_hitAudioEvent;
    [SerializeField]
    private WingroveAudioVoice m_audioVoice;
    /// <summary>
    /// Local offsets paired with m_destroyableParts by index; each is passed to the detach helper
    /// for the matching part, so this needs at least as many entries as there are parts.
    /// </summary>
    [SerializeField]
    private Vector3[] m_localReparentablePositions;
    [SerializeField]
    private DamageableFighterShipHull m_mainHullDamageable;

    private float m_currentHealth;

    private List<GameObject> m_remainingParts = new List<GameObject>();
    /// <summary>
    /// Kept parallel with m_remainingParts: every removal uses the same index in both lists.
    /// </summary>
    private List<Vector3> m_remainingOffsets = new List<Vector3>();

    //we want this to be ok for looking at multiple times a frame.
    private List<GameObject> m_reparentCache = new List<GameObject>();

    private List<Renderer> m_remainingPartRenderers = new List<Renderer>();

    private MaterialPropertyBlock m_clearBlock;

    /// <summary>
    /// Normalised plating health at the last detachment check; it starts at 1 to match full health.
    /// </summary>
    private float m_lastHealth = 1f;

    private void OnDrawGizmos()
    {
        foreach (Vector3 v in m_localReparentablePositions)
        {
            // Draws each offset as a 0.25-radius wire sphere, converted from local to world space
            // through this object's transform.
            Gizmos.DrawWireSphere(transform.localToWorldMatrix.MultiplyPoint(v), 0.25f);
        }
    }

    private void Start()
    {
        int numPositions = m_localReparentablePositions.Length;
        int numParts = m_destroyableParts.Length;
        m_currentHealth = m_startingHealth;

        m_clearBlock = new MaterialPropertyBlock();
        m_clearBlock.SetColor("_FlashAddition", Color.black);

        m_remainingParts.AddRange(m_destroyableParts);
        m_remainingOffsets.AddRange(m_localReparentablePositions);

        for (int d = 0; d < m_destroyableParts.Length; d++)
        {
            GameObject g = GameObject.Instantiate(m_reparentDetachPrefab);
            g.SetActive(false);
            m_reparentCache.Add(g);
            m_remainingPartRenderers.AddRange(m_destroyableParts[d].GetComponentsInChildren<Renderer>());
        }

        m_flashManager.SetRenderers(m_remainingPartRenderers.ToArray());

        // The remap covers every renderer under this object, not only the plating parts.
        SharedMaterialHolder sharedMatRefs = GetComponentInParent<SharedMaterialHolder>();

        if (sharedMatRefs != null)
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>())
            {
                List<Material> mats = new List<Material>();
                for(int i=0;i< r.sharedMaterials.Length; i++)
                {
                    Material m = sharedMatRefs.GetFor(r.sharedMaterials[i]);
                    mats.Add(m);
                }

                r.sharedMaterials = mats.ToArray();
            }
        }
    }

    public override void DoDirectDamage(ref DamageHitInfo dhi, DamageInformation di)
    {
        if(m_currentHealth > 0f)
        { 
            float armourMultiplier = di.GetArmourMultiplier();
            // Damage is the maximum damage times the armour multiplier, so 40 × 0.5 takes 20 off
            // the plating. Health is clamped at zero, and the excess from the hit that empties the
            // plating is not passed on to the main hull.
            m_currentHealth -= di.GetMaxDamage()*armourMultiplier;

            if (m_currentHealth <= 0f)
            {
                m_currentHealth = 0f;
            }

            if(di.GetEffectHintType() != DamageInformation.EffectHintType.NoEffect)
            {
                // Pulse hits spawn the energy-versus-hull effect. Every other hint except NoEffect
                // spawns the projectile-versus-hull effect.
                if(di.GetEffectHintType() == DamageInformation.EffectHintType.PulseType)
                {
                    CommonObjectPoolReferences.Instance.DoFxEnergyVsHull(transform, dhi.m_sourcePosition, dhi.m_surfaceNormal);
                }
                else
                {
                    CommonObjectPoolReferences.Instance.DoFxProjectileVsHull(transform, dhi.m_sourcePosition, dhi.m_surfaceNormal);
                }
            }

            if(!di.SuppressHitAudio())
            {
                WingroveRoot.Instance.PostEventGO(m_hitAudioEvent, m_audioVoice.GetAudioVoiceTarget());
            }
        }
        else
        {
            // Once the plating is gone, the full hit is handed on unchanged to the main hull.
            m_mainHullDamageable.DoDirectDamage(ref dhi, di);
        }
    }

    public override float GetDamageAbsorbance()
    {
        return 1f;
    }

    public override void DoPassThroughDamage(float damage, DamageInformation di)
    {
    }

    public bool IsDestroyed()
    {
        return m_currentHealth <= 0f;
    }

    public override bool AcceptDamage()
    {
        // Hits are still accepted while either the plating or the main hull has health, so that
        // hits forwarded by DoDirectDamage can land.
        return m_currentHealth > 0 || m_mainHullDamageable.GetHealthNormalised() > 0;
    }

    public float GetHealthNormalised()
    {
        return m_currentHealth/m_startingHealth;
    }

    private void Update()
    {
        float health = m_currentHealth / m_startingHealth;
        if (health < m_lastHealth)
        {
            m_damageFlash.DoFlash();

            // With 8 parts and health dropping from 1.0 to 0.4, these give 8 and round(3.2) = 3,
            // so 5 parts detach.
            int lostPartsLast = Mathf.RoundToInt(m_lastHealth * m_destroyableParts.Length);
            int lostParts = Mathf.RoundToInt(health * m_destroyableParts.Length);

            int amt = lostPartsLast - lostParts;

            for (int i=0; i<amt; i++)
            { 
                if(m_remainingParts.Count > 0) //just in case.
                {
                    int partIndex = UnityEngine.Random.Range(0, m_remainingParts.Count);

                    GameObject reparentComp = m_reparentCache[0];
                    reparentComp.SetActive(true);
                    DetachableDestroyableObject ddo = reparentComp.GetComponent<DetachableDestroyableObject>();

                    // Unlike the hull-section variant, the helper gets the stored local offset for
                    // this part rather than a zero offset.
                    ddo.DoDetach(m_remainingParts[partIndex].transform, m_remainingOffsets[partIndex], m_detachFromPoint.transform, ContextControl.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetVelocity(), 1f);

                    foreach(Renderer r in m_remainingParts[partIndex].GetComponentsInChildren<Renderer>())
                    {
                        r.SetPropertyBlock(m_clearBlock);
                        m_remainingPartRenderers.Remove(r);
                    }

                    m_flashManager.SetRenderers(m_remainingPartRenderers.ToArray());

                    // All three lists lose their entries together, so the parts and offsets stay
                    // aligned by index.
                    m_reparentCache.RemoveAt(0);
                    m_remainingParts.RemoveAt(partIndex);
                    m_remainingOffsets.RemoveAt(partIndex);
                }
            }

            // Only m_currentHealth's initial assignment in Start ever raises it, so this value
            // only moves downward.
            m_lastHealth = health;
        }
    }
}
