/*
 * Serialized holder that gives other components one engine's damage flash and outline flash.
 */
using UnityEngine;

public class ShipEngineFlashManagers : MonoBehaviour
{
    [SerializeField]
    private FlashManager m_damageFlash;

    [SerializeField]
    private FlashManagerOutline m_outlineFlash;

    public FlashManager GetDamageFlash()
    {
        return m_damageFlash;
    }

    public FlashManagerOutline GetOutlineFlash()
    {
        return m_outlineFlash;
    }
}
