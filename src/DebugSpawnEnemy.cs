/*
 * Holds serialized prefab references for enemy variants: fighters with armoured versions,
 * gunships, dockers, saucers, minelayers and a drone carrier. The class has no methods, so nothing
 * here spawns them.
 */
using UnityEngine;

public class DebugSpawnEnemy : MonoBehaviour
{
    /// <summary>
    /// Each field is a prefab slot filled in the Inspector; any slot left unassigned stays null.
    /// </summary>
    [SerializeField]
    private GameObject m_fighter01;
    [SerializeField]
    private GameObject m_fighter01Armoured;
    [SerializeField]
    private GameObject m_fighter02;
    [SerializeField]
    private GameObject m_fighter02Armoured;
    [SerializeField]
    private GameObject m_fighter03;

    [SerializeField]
    private GameObject m_fighter04;
    [SerializeField]
    private GameObject m_fighter04Armoured;

    [SerializeField]
    private GameObject m_gunship01;
    [SerializeField]
    private GameObject m_gunship02;
    [SerializeField]
    private GameObject m_gunship03;

    [SerializeField]
    private GameObject m_docker;
    [SerializeField]
    private GameObject m_dockerArmoured;
    [SerializeField]
    private GameObject m_dockerArmouredTough;

    [SerializeField]
    private GameObject m_saucer;
    [SerializeField]
    private GameObject m_saucerArmoured;

    [SerializeField]
    private GameObject m_minelayer;
    [SerializeField]
    private GameObject m_minelayerArmoured;

    [SerializeField]
    private GameObject m_droneCarrier;
}
