/*
 * Manages the per-area child hierarchies of a mission prefab. At runtime, SetUpForMission hides
 * every area hierarchy and tags its locators with their area. ShowArea then activates only the
 * requested one, and GetAreaHierarchy returns either the area's permanent hierarchy or a temporary
 * child created on demand. SetUpPrefab rebuilds the area list to match a given set of areas. It
 * creates inactive hierarchies for new areas, prefixes dropped ones with DELETED_, and suffixes
 * any unrecognised child with _UNUSED.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionPrefab : MonoBehaviour
{
    [Serializable]
    public class MissionPrefabArea
    {
        [SerializeField]
        public GameObject m_areaToggleHierarchy;
        [SerializeField]
        public AreaData m_forArea;

        /// <summary>
        /// Created on demand by ShowArea or by GetAreaHierarchy with permanent false. It is
        /// parented under the toggle hierarchy, so it shows and hides together with its area.
        /// </summary>
        [SerializeField]
        public GameObject m_tempArea;
    }

    [SerializeField]
    private List<MissionPrefabArea> m_allAreas;

    [SerializeField]
    private GameObject m_globalObjects;

    [SerializeField]
    private MissionData m_missionDataCheck;

    /// <summary>
    /// Returns true if any entry for the area is active in the hierarchy; a list may hold several
    /// entries for one area.
    /// </summary>
    public bool IsAreaActive(AreaData ad)
    {
        foreach(MissionPrefabArea mpa in m_allAreas)
        {
            if(mpa.m_forArea == ad)
            {
                if(mpa.m_areaToggleHierarchy.activeInHierarchy)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void SetUpForMission()
    {
        foreach (MissionPrefabArea mpa in m_allAreas)
        {
            mpa.m_areaToggleHierarchy.SetActive(false);

            // Passing true includes inactive children, which is needed because the hierarchy was
            // just deactivated.
            MissionObjectLocator[] locAll = mpa.m_areaToggleHierarchy.GetComponentsInChildren<MissionObjectLocator>(true);

            foreach(MissionObjectLocator loc in locAll)
            {
                loc.SetCurrentAreaData(mpa.m_forArea);
            }
        }
    }

    /// <summary>
    /// Every non-matching entry is deactivated, so an area not in the list leaves all areas hidden.
    /// </summary>
    public void ShowArea(AreaData ad)
    {
        foreach(MissionPrefabArea mpa in m_allAreas)
        {
            if(mpa.m_forArea == ad)
            {
                if(mpa.m_tempArea == null)
                {
                    mpa.m_tempArea = new GameObject("TemporaryObjectHierarchy");
                    mpa.m_tempArea.transform.parent = mpa.m_areaToggleHierarchy.transform;
                }

                mpa.m_areaToggleHierarchy.SetActive(true);
            }
            else
            {
                mpa.m_areaToggleHierarchy.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns null when no entry matches the area.
    /// </summary>
    public Transform GetAreaHierarchy(AreaData ad, bool permanent = true)
    {
        foreach (MissionPrefabArea mpa in m_allAreas)
        {
            if (mpa.m_forArea == ad)
            {
                if(permanent)
                {
                    return mpa.m_areaToggleHierarchy.transform;
                }
                else
                {
                    if(mpa.m_tempArea == null)
                    {
                        mpa.m_tempArea = new GameObject("TemporaryObjectHierarchy");
                        mpa.m_tempArea.transform.parent = mpa.m_areaToggleHierarchy.transform;
                    }

                    return mpa.m_tempArea.transform;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Entries whose area is in allAreaData are kept and renamed to match it. Areas without an
    /// entry get a new inactive hierarchy. Entries for other areas leave the list, but their
    /// GameObjects stay, renamed with a DELETED_ prefix.
    /// </summary>
    public void SetUpPrefab(List<AreaData> allAreaData, MissionData md)
    {
        m_missionDataCheck = md;

        List<MissionPrefabArea> newSavedState = new List<MissionPrefabArea>();

        List<AreaData> areasToAdd = new List<AreaData>();
        areasToAdd.AddRange(allAreaData);

        List<MissionPrefabArea> hasExtra = new List<MissionPrefabArea>();

        if(m_allAreas == null)
        {
            m_allAreas = new List<MissionPrefabArea>();
        }

        foreach(MissionPrefabArea mpa in m_allAreas)
        {
            if(allAreaData.Contains(mpa.m_forArea))
            {
                mpa.m_areaToggleHierarchy.name = mpa.m_forArea.name;

                newSavedState.Add(mpa);

                // Removing matched areas leaves areasToAdd holding only the areas that still need
                // a hierarchy.
                areasToAdd.Remove(mpa.m_forArea);
            }
            else
            {
                hasExtra.Add(mpa);   
            }
        }

        m_allAreas.Clear();
        m_allAreas.AddRange(newSavedState);

        foreach (AreaData ad in areasToAdd)
        {
            GameObject newHierarchy = new GameObject(ad.name);
            newHierarchy.transform.parent = transform;

            // New hierarchies start inactive, matching the state SetUpForMission expects.
            newHierarchy.SetActive(false);

            MissionPrefabArea newMPA = new MissionPrefabArea();
            newMPA.m_areaToggleHierarchy = newHierarchy;
            newMPA.m_forArea = ad;

            m_allAreas.Add(newMPA);
        }

        foreach (MissionPrefabArea deleted in hasExtra)
        {
            deleted.m_areaToggleHierarchy.name = "DELETED_" + deleted.m_areaToggleHierarchy.name;
        }

        if (m_globalObjects == null)
        {
            GameObject newGlobalObject = new GameObject("_GlobalObjects");
            newGlobalObject.transform.parent = transform;

            m_globalObjects = newGlobalObject;
        }

        // shouldDelete marks children that are known, meaning the global object or a listed area
        // hierarchy; only the other children get the _UNUSED suffix.
        foreach (Transform child in transform)
        {
            bool shouldDelete = false;

            if (child.gameObject == m_globalObjects)
            {
                shouldDelete = true;
            }

            foreach (MissionPrefabArea mpa in m_allAreas)
            {
                if (mpa.m_areaToggleHierarchy == child.gameObject)
                {
                    shouldDelete = true;
                }
            }

            if (!shouldDelete)
            {
                // The Contains check stops the suffix from stacking when this runs again.
                if (!child.gameObject.name.Contains("_UNUSED"))
                {
                    child.gameObject.name = child.gameObject.name + "_UNUSED";
                }
            }

            // Every child, known or not, is reset to local position zero.
            child.transform.localPosition = Vector3.zero;
        }
    }
}
