using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One upgrade slot on the ship model. SetUp puts the chosen upgrade in place: its prefabs are
/// spawned at the spawn nodes and its meshes go on the slot's mesh filters. Systems read their
/// stats from GetUpgrade. On the upgrade screen it also shows preview and purchase flashes.
/// </summary>
public class ShipUpgradeSystemReference : MonoBehaviour
{
    [SerializeField]
    private string m_slotReference;
    [SerializeField]
    private Transform[] m_prefabSpawnNodes = new Transform[0];
    [SerializeField]
    private MeshFilter[] m_meshFilters = new MeshFilter[0];
    [SerializeField]
    private bool m_ignoreForPhotobooth;

    public event Action OnUpdateSystem;

    private ShipUpgradeEquippableCatalogueItem m_upgrade;
    private List<GameObject> m_spawned = new List<GameObject>();
    private bool m_isSpawnedInMission = true;

    private List<FlashManager> m_previewFlashManagers = new List<FlashManager>();
    private List<FlashManager.ActiveFlash> m_previewFlashes = new List<FlashManager.ActiveFlash>();

    public string GetSlotReference()
    {
        return m_slotReference;
    }

    public ShipUpgradeEquippableCatalogueItem GetUpgrade()
    {
        return m_upgrade;
    }

    public Transform[] GetPrefabSpawnNodes()
    {
        return m_prefabSpawnNodes;
    }

    public bool IgnoreForPhotobooth()
    {
        return m_ignoreForPhotobooth;
    }

    /// <summary>
    /// False once the slot has been set up for the upgrade screen rather than a mission.
    /// </summary>
    public bool IsSpawnedInMission()
    {
        return m_isSpawnedInMission;
    }

    public void SetUpForShipUpgrade()
    {
        m_isSpawnedInMission = false;
    }

    /// <summary>
    /// The ship in a mission fits the upgrades of the campaign save before its systems start and
    /// read them; the upgrade screen and photo booths set their slots again through SetUp.
    /// </summary>
    private void Awake()
    {
        SaveTypeAccess saves = JalreFen.Singleton<SaveTypeAccess>.Instance;
        if (m_upgrade == null && saves != null)
        {
            SetUp(saves.GetCampaignData().GetData().GetShipUpgradeData().GetUpgrade(m_slotReference));
        }
    }

    /// <summary>
    /// Replaces whatever an earlier SetUp spawned. Prefab i goes on spawn node i, and everything
    /// spawned is marked as spawned by this slot.
    /// </summary>
    public void SetUp(ShipUpgradeEquippableCatalogueItem upgrade)
    {
        StopPreviewFlash(false);

        foreach (GameObject spawned in m_spawned)
        {
            Destroy(spawned);
        }
        m_spawned.Clear();

        m_upgrade = upgrade;

        if (upgrade != null)
        {
            GameObject[] prefabs = upgrade.GetPrefabs();
            if (prefabs != null)
            {
                for (int i = 0; i < prefabs.Length && i < m_prefabSpawnNodes.Length; i++)
                {
                    if (prefabs[i] == null)
                    {
                        continue;
                    }
                    GameObject spawned = Instantiate(prefabs[i], m_prefabSpawnNodes[i]);
                    spawned.transform.localPosition = Vector3.zero;
                    spawned.transform.localRotation = Quaternion.identity;
                    foreach (ShipUpgradeSpawnedBySystem marker in spawned.GetComponentsInChildren<ShipUpgradeSpawnedBySystem>(true))
                    {
                        marker.SetSpawnedBy(this);
                    }
                    m_spawned.Add(spawned);
                }
            }

            Mesh[] meshes = upgrade.GetMeshes();
            if (meshes != null)
            {
                for (int i = 0; i < meshes.Length && i < m_meshFilters.Length; i++)
                {
                    m_meshFilters[i].sharedMesh = meshes[i];
                }
            }
        }

        if (OnUpdateSystem != null)
        {
            OnUpdateSystem();
        }
    }

    /// <summary>
    /// Takes off the preview flash, the effect shown while an item is only being looked at.
    /// </summary>
    public void ResetEffect()
    {
        StopPreviewFlash(false);
    }

    public void SetPreviewFlash(FlashManagerFlashSetting setting)
    {
        FlashManager[] managers = GetComponentsInChildren<FlashManager>(true);
        List<FlashManager.ActiveFlash> flashes = new List<FlashManager.ActiveFlash>();
        foreach (FlashManager manager in managers)
        {
            int existing = m_previewFlashManagers.IndexOf(manager);
            flashes.Add(manager.AddOrUpdateFlash(setting, existing >= 0 ? m_previewFlashes[existing] : null));
        }
        m_previewFlashManagers = new List<FlashManager>(managers);
        m_previewFlashes = flashes;
    }

    /// <summary>
    /// With fadeOut the preview flash fades away, otherwise it is removed at once.
    /// </summary>
    public void StopPreviewFlash(bool fadeOut)
    {
        for (int i = 0; i < m_previewFlashManagers.Count; i++)
        {
            if (m_previewFlashManagers[i] == null || m_previewFlashes[i] == null)
            {
                continue;
            }
            if (fadeOut)
            {
                m_previewFlashManagers[i].FadeExistingFlash(m_previewFlashes[i], 1f, 1f);
            }
            else
            {
                m_previewFlashManagers[i].RemoveFlash(m_previewFlashes[i]);
            }
        }
        m_previewFlashManagers.Clear();
        m_previewFlashes.Clear();
    }

    /// <summary>
    /// A one-off flash that runs to its own end.
    /// </summary>
    public void DoPurchaseFlash(FlashManagerFlashSetting setting)
    {
        foreach (FlashManager manager in GetComponentsInChildren<FlashManager>(true))
        {
            manager.AddOrUpdateFlash(setting, null);
        }
    }
}
