/*
 * Holds one build configuration as a ScriptableObject asset that can be created from the editor's
 * Create menu. It defines only serialized fields and no methods: strings, flags and arrays set in
 * the inspector. Whatever reads it uses the public fields directly and sees exactly what was saved
 * in the asset.
 */
using UnityEngine;

using JalreFen;
using System;
[CreateAssetMenu(menuName = "GarvoFen/Build Individual Build")]
public class BuildPlatformSubBuild : ScriptableObject
{
    /// <summary>
    /// Serializable so that each entry of the m_copyStreamingAssets array shows in the inspector as
    /// an editable pair: a source string and a StreamingAssets destination string.
    /// </summary>
    [System.Serializable]
    public class CopyFileToStreamingAssets
    {
        [SerializeField]
        public string m_source;
        [SerializeField]
        public string m_streamingAssetsDestination;
    }

    [SerializeField]
    public string m_folderName;

    [SerializeField]
    public string m_sourceZipFolder;

    [SerializeField]
    public string m_sourceZipFolderDLC;

    [SerializeField]
    public string m_zipName;

    [SerializeField]
    public string m_flags;

    [SerializeField]
    public bool m_buildISO;

    [SerializeField]
    public string m_steamDepotId;

    [SerializeField]
    public bool m_developmentBuild;

    [SerializeField]
    public string m_dlcFolderName;

    [SerializeField]
    public bool m_buildAssetBundles;

    [SerializeField]
    public bool m_buildAssetBundlesToResources;

    [SerializeField]
    public bool m_buildAssetBundlesToResourcesIncludingDLC;

    [SerializeField]
    public bool m_splitAssetBundlesAfterBuild;

    [SerializeField]
    public string[] m_buildExtraScenesAsAssetBundle;

    [SerializeField]
    public CopyFileToStreamingAssets[] m_copyStreamingAssets;

    [SerializeField]
    public bool m_cleanUpSceneAbs;

    [SerializeField()]
    public bool m_deletePrevious;

    [SerializeField]
    public bool m_createFullDirectory;

    [SerializeField] //communityid
    public string m_dlcBaseGameTitleId;

    [SerializeField] //paramsfo
    public string m_titleSecret;

    [SerializeField] //paramsfo
    public string m_titleIdPath;

    [SerializeField] //paramsfo
    public string m_publisherName;

    [SerializeField] //paramsfo
    public string m_paramSFOFolder;

    [SerializeField] //paramsfo
    public string m_previousBuildPackagePath;

    [SerializeField] //paramsfo
    public string m_ps4LastPatchPackagePath;

    [SerializeField] //paramsfo
    public string m_legalSlimFilePath;
    
    [SerializeField]
    public bool m_replaceAgeRatingsSectionSwitch;

    /// <summary>
    /// TextArea makes the inspector edit this string in a multi-line box. Unity serializes public
    /// fields like these with or without SerializeField.
    /// </summary>
    [SerializeField()]
    [TextArea]
    public string m_replaceAgeRatingsSectionSwitchNMetaData;
}
