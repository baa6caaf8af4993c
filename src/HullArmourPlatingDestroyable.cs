/*
 * Strips armour plating pieces off a ship hull section as its health falls, so the visible plating
 * follows the damage. Start gathers the parts, their renderers and one inactive detach helper per
 * part, and looks up the hull section that supplies health. Tick is driven by UpdateList while the
 * component is enabled; it compares that health with the last value and detaches enough random
 * parts to match. Each removed part leaves the flash renderer set, kicks the player's ship away
 * from it and triggers a rumble.
 */
using System.Collections.Generic;
using UnityEngine;

public class HullArmourPlatingDestroyable : MonoBehaviour, UpdateList.ManualUpdateable
{
    [SerializeField]
    private GameObject[] m_destroyableParts;
    [SerializeField]
    private GameObject m_detachFromPoint;
    [SerializeField]
    private ShipUpgradeSpawnedBySystem m_systemSpawnedFrom;
    [SerializeField]
    private GameObject m_reparentDetachPrefab;
    [SerializeField]
    private FlashManager m_flashManager;
    [SerializeField]
    private DamageFlash m_damageFlash;

    /// <summary>
    /// Found through the system this upgrade was spawned by; when that system has no
    /// DamageableShipHullSection, m_isInMission stays false and Tick does nothing.
    /// </summary>
    private DamageableShipHullSection m_shipHull;

    private List<GameObject> m_remainingParts = new List<GameObject>();

    //we want this to be ok for looking at multiple times a frame.
    private List<GameObject> m_reparentCache = new List<GameObject>();

    private List<Renderer> m_remainingPartRenderers = new List<Renderer>();

    /// <summary>
    /// Sets _FlashAddition to black; a detached part's renderers get this block so they carry no
    /// flash colour once the flash manager stops driving them.
    /// </summary>
    private MaterialPropertyBlock m_clearBlock;

    [SerializeField]
    private float m_kickSizeMult = 2f;

    /// <summary>
    /// Normalised health at the last detachment check. It is only written when health falls, so a
    /// rise in health leaves it at the lower value.
    /// </summary>
    private float m_lastHealth = 1f;

    private bool m_isInMission;

    private void Start()
    {
        m_clearBlock = new MaterialPropertyBlock();
        m_clearBlock.SetColor("_FlashAddition", Color.black);

        m_remainingParts.AddRange(m_destroyableParts);

        m_shipHull = m_systemSpawnedFrom.GetSpawnedBySystem().GetComponent<DamageableShipHullSection>();

        for (int d = 0; d < m_destroyableParts.Length; d++)
        {
            GameObject g = GameObject.Instantiate(m_reparentDetachPrefab);
            g.SetActive(false);
            m_reparentCache.Add(g);
            m_remainingPartRenderers.AddRange(m_destroyableParts[d].GetComponentsInChildren<Renderer>());
        }

        m_flashManager.SetRenderers(m_remainingPartRenderers.ToArray());

        // Swaps each part renderer's materials for the ones SharedMaterialHolder returns, slot by
        // slot. This is skipped when the spawning system has no holder among its parents.
        SharedMaterialHolder sharedMatRefs = m_systemSpawnedFrom.GetComponentInParent<SharedMaterialHolder>();

        if(sharedMatRefs != null)
        { 
            foreach(Renderer r in m_remainingPartRenderers)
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

        if(m_shipHull != null)
        {
            m_isInMission = true;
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
        if(m_isInMission)
        {
            float health = m_shipHull.GetHealthNormalisedDamageBuffer();
            if (health < m_lastHealth)
            {
                m_damageFlash.DoFlash();

                // Both counts are the number of parts that should still be attached. With 10
                // parts, a drop from 1.0 to 0.73 gives 10 and 7, so 3 parts detach this tick.
                int lostPartsLast = Mathf.RoundToInt(m_lastHealth * m_destroyableParts.Length);
                int lostParts = Mathf.RoundToInt(health * m_destroyableParts.Length);

                int amt = lostPartsLast - lostParts;

                for (int i = 0; i < amt; i++)
                {
                    // If rounding asks for more parts than remain, the extra iterations do
                    // nothing.
                    if (m_remainingParts.Count > 0) //just in case.
                    {
                        int partIndex = UnityEngine.Random.Range(0, m_remainingParts.Count);

                        GameObject reparentComp = m_reparentCache[0];
                        reparentComp.SetActive(true);
                        DetachableDestroyableObject ddo = reparentComp.GetComponent<DetachableDestroyableObject>();

                        // The helper receives the part, a zero offset, the detach point and the
                        // ship's current velocity.
                        ddo.DoDetach(m_remainingParts[partIndex].transform, Vector3.zero, m_detachFromPoint.transform, ContextControl.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetVelocity(), 1f);

                        foreach (Renderer r in m_remainingParts[partIndex].GetComponentsInChildren<Renderer>())
                        {
                            // The part's renderers are cleared of flash colour and dropped from
                            // the list. The shorter array is then handed back to the flash
                            // manager, so it no longer drives them.
                            r.SetPropertyBlock(m_clearBlock);
                            m_remainingPartRenderers.Remove(r);
                        }

                        m_flashManager.SetRenderers(m_remainingPartRenderers.ToArray());

                        // The kick points from the part toward the detach point, is scaled by
                        // m_kickSizeMult and is applied at the part's position.
                        Vector3 offset = m_remainingParts[partIndex].transform.position - m_detachFromPoint.transform.position;
                        ContextControl.Instance.GetShipSpawner().GetShipSystems().GetMotionController().Kick(-offset*m_kickSizeMult, m_remainingParts[partIndex].transform.position);

                        // Both removals come after every use of partIndex above, which keeps the
                        // index valid for the whole iteration.
                        m_reparentCache.RemoveAt(0);
                        m_remainingParts.RemoveAt(partIndex);

                        RumbleMixer.Instance.RegisterAutoRemove(transform, 100f, 10f, 3f, 1f);
                    }
                }

                m_lastHealth = health;
            }
        }
    }
}
