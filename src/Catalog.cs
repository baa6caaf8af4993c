/*
 * Makes ScriptableObjects compare by identifier name, loads catalogue assets into their
 * catalogues, and keeps the active language's strings. ComparableScriptableObject and
 * CatalogueScriptableObject make ==, !=, Equals and GetHashCode use GetIdentifierName instead of
 * references, so two assets with the same name count as one. CatalogueSystemLoader registers with
 * SystemLoader in Awake. After StartLoad, each ContinueLoad call either checks an async asset
 * bundle load or adds one serialized item, until IsLoadComplete turns true. LanguageCatalogue
 * keeps every added language chunk plus a flat identifier-to-string dictionary for the current
 * token, and rebuilds that dictionary when SetLanguage switches token.
 */
using GarvoFen;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using JalreFen;
using UnityEngine.Rendering.PostProcessing;
using System.Security.Cryptography;
using Rewired.Utils;


public class ComparableScriptableObject : ScriptableObject
{
    /// <summary>
    /// Per-instance caches, each filled on the first call to its getter.
    /// </summary>
    private bool s_hasCachedName;
    private string s_cachedName;
    private bool s_hasCachedObjectId;
    private int s_cachedObjectId;

    /// <summary>
    /// Returns the asset name as it was on the first call. A later rename is not picked up, and
    /// equality and hashing keep the old name. Overrides may return something else, and that value
    /// then drives equality.
    /// </summary>
    public virtual string GetIdentifierName()
    {
        if(!s_hasCachedName){
            s_hasCachedName = true;
            s_cachedName = name;
        }
        return s_cachedName;
    }
    
    public int GetCachedObjectId()
    {
        if (!s_hasCachedObjectId){
            s_cachedObjectId = GetInstanceID();
            s_hasCachedObjectId = true;
        }
        return s_cachedObjectId;
    }

    /// <summary>
    /// Two distinct assets with the same identifier name are equal. An object of any other type, or
    /// null, never is.
    /// </summary>
    public override bool Equals(object other)
    {
        if (other is ComparableScriptableObject)
        {
            ComparableScriptableObject o = (ComparableScriptableObject)other;
            return GetIdentifierName() == o.GetIdentifierName();
        }
        return false;
    }

    //To prevent comparing via references break the IL2CPP editor
    public static bool operator ==(ComparableScriptableObject crtdA, ComparableScriptableObject crtdB)
    {
        // Casting to object compares raw references, so neither this operator nor
        // UnityEngine.Object's own == is re-entered. A destroyed asset that is still referenced
        // therefore counts as non-null here.
        bool crtdANull = (object)crtdA == null;
        bool crtdBNull = (object)crtdB == null;

        if (crtdANull && crtdBNull)
        {
            return true;
        }
        else if (crtdANull != crtdBNull)
        {
            return false;
        }

        return crtdA.GetIdentifierName() == crtdB.GetIdentifierName();
    }

    public static bool operator !=(ComparableScriptableObject crtdA, ComparableScriptableObject crtdB)
    {
        bool crtdANull = (object)crtdA == null;
        bool crtdBNull = (object)crtdB == null;

        if (crtdANull && crtdBNull)
        {
            return false;
        }
        else if (crtdANull != crtdBNull)
        {
            return true;
        }

        return crtdA.GetIdentifierName() != crtdB.GetIdentifierName();
    }

    /// <summary>
    /// Hashes the identifier name so equal objects share a hash. Two assets with one name act as a
    /// single key in a Dictionary or HashSet.
    /// </summary>
    public override int GetHashCode()
    {
        return GetIdentifierName().GetHashCode();
    }
}


/// <summary>
/// Uses the same name-based ==, !=, Equals and hash rules as ComparableScriptableObject, but the
/// name comes uncached from each subclass. Subclasses also supply AddToCatalogue, which
/// CatalogueSystemLoader calls.
/// </summary>
public abstract class CatalogueScriptableObject : ScriptableObject, ICatalogueLoadable
{
    public abstract string GetIdentifierName();

    public abstract void AddToCatalogue();

    public override bool Equals(object other)
    {
        if (other is CatalogueScriptableObject)
        {
            CatalogueScriptableObject o = (CatalogueScriptableObject)other;
            return GetIdentifierName() == o.GetIdentifierName();
        }
        return false;
    }

    //To prevent comparing via references break the IL2CPP editor
    public static bool operator ==(CatalogueScriptableObject crtdA, CatalogueScriptableObject crtdB)
    {
        bool crtdANull = (object)crtdA == null;
        bool crtdBNull = (object)crtdB == null;

        if (crtdANull && crtdBNull)
        {
            return true;
        }
        else if (crtdANull != crtdBNull)
        {
            return false;
        }

        return crtdA.GetIdentifierName() == crtdB.GetIdentifierName();
    }

    public static bool operator !=(CatalogueScriptableObject crtdA, CatalogueScriptableObject crtdB)
    {
        bool crtdANull = (object)crtdA == null;
        bool crtdBNull = (object)crtdB == null;

        if (crtdANull && crtdBNull)
        {
            return false;
        }
        else if (crtdANull != crtdBNull)
        {
            return true;
        }

        return crtdA.GetIdentifierName() != crtdB.GetIdentifierName();
    }

    public override int GetHashCode()
    {
        return GetIdentifierName().GetHashCode();
    }
}


public class CatalogueSystemLoader : ScenePostProcessable, LoadableSystem
{
    [SerializeField]
    private CatalogueScriptableObject[] m_catalogueItemsToLoad;
    
    [SerializeField()]
    private string m_assetBundle = string.Empty;

    [SerializeField]
    private string m_systemNameHint;

    [SerializeField]
    private bool m_allowEditorUpdate;

    [SerializeField]
    private string m_editorFilePath;
    
    private bool m_isFinished;

    private int m_loadingIndex;
    private bool m_isAssetBundlePath;

    private AssetBundle m_loadedBundle;
    private AssetBundleRequest m_request;
    
    public override void DoScenePostProcess()
    {

        if (string.IsNullOrEmpty(m_assetBundle) == false)
        {
            // If the named bundle file exists under StreamingAssets/BIAB, the serialized list is
            // emptied and loading must come from the bundle. If StartLoad then cannot get the
            // bundle, the list branch of ContinueLoad finishes on its first call with nothing
            // added.
            if (System.IO.File.Exists(Application.streamingAssetsPath + "/BIAB/" + m_assetBundle))
            {
                Debug.Log("[BUILD] Clearing CSOs to use AB: " + m_assetBundle);
                m_catalogueItemsToLoad = new CatalogueScriptableObject[0];
            }
        }
    }

    public string GetAssetBundleName()
    {
        return m_assetBundle;
    }

    void Awake()
    {
        JalreFen.Singleton<SystemLoader>.Instance.RegisterLoadableSystem(this);
    }

    public void SetItems(CatalogueScriptableObject[] items)
    {
        m_catalogueItemsToLoad = items;
    }


    public bool CanEditorUpdate()
    {
        return m_allowEditorUpdate;
    }

    public string GetEditorFilePath()
    {
        return m_editorFilePath;
    }

    public bool IsLoadComplete()
    {
        return m_isFinished;
    }

    public void StartLoad()
    {
        // The bundle route is taken only when a name is set and AssetBundleManager returns a
        // bundle. Otherwise ContinueLoad works through m_catalogueItemsToLoad.
        if (string.IsNullOrEmpty(m_assetBundle) == false)
        {
            AssetBundle bundle = JalreFen.Singleton<AssetBundleManager>.Instance.GetAssetBundle(m_assetBundle);
            if (bundle != null)
            {
                m_loadedBundle = bundle;
                m_request = m_loadedBundle.LoadAllAssetsAsync<CatalogueScriptableObject>();
                m_isAssetBundlePath = true;
            }
        }

        m_isFinished = false;
    }

    /// <summary>
    /// On the bundle route, each call checks the async request and, once it is done, adds every
    /// loaded CatalogueScriptableObject in that one call. On the list route it adds one item per
    /// call: three items finish on the third call (index 1, 2, 3), and an empty list finishes on
    /// the first call.
    /// </summary>
    public void ContinueLoad()
    {
        if (m_isAssetBundlePath)
        {
            if (m_request.isDone)
            {
                foreach(UnityEngine.Object asset in m_request.allAssets)
                {
                    if (asset is CatalogueScriptableObject)
                    {
                        ((CatalogueScriptableObject)asset).AddToCatalogue();
                    }
                    
                }

                m_isFinished = true;
            }
        }
        else
        {
            if (m_loadingIndex < m_catalogueItemsToLoad.Length)
            {
                m_catalogueItemsToLoad[m_loadingIndex].AddToCatalogue();
            }

            m_loadingIndex += 1;

            if (m_loadingIndex >= m_catalogueItemsToLoad.Length)
            {
                m_isFinished = true;
            }
        }
    }


    public string GetName()
    {
        return "CatalogueLoader:" + m_systemNameHint;
    }

    /// <summary>
    /// Names the AssetBundleManager singleton as the only dependency; StartLoad takes bundles from
    /// it.
    /// </summary>
    public LoadableSystem[] GetDependencies()
    {
        return new LoadableSystem[] { JalreFen.Singleton<AssetBundleManager>.Instance };
    }
}


public class LanguageCatalogue : JalreFen.Singleton<LanguageCatalogue>
{
    public event System.Action OnLanguageChanged;
    /// <summary>
    /// Every accepted chunk is kept so Rebuild can pull its strings again in a newly chosen
    /// language.
    /// </summary>
    private List<ProcessedLanguageData> m_loadedLanugageDataChunks = new List<ProcessedLanguageData>();
    /// <summary>
    /// Maps identifiers to strings for the current token. When chunks share an identifier, the
    /// chunk added last wins.
    /// </summary>
    private Dictionary<string, ProcessedLanguageData.PreProcessedString> m_currentLanguage = new Dictionary<string, ProcessedLanguageData.PreProcessedString>();

    /// <summary>
    /// Static, so all instances share it; it stays en-GB until SetLanguage picks another.
    /// </summary>
    private static System.Globalization.CultureInfo s_currentCultureInfo = new System.Globalization.CultureInfo("en-GB");
    private string m_currentLoadedLanguageToken;
    private JalreFen.LanguageSelection.SupportedLanguage m_currentLoadedLanguageSelection;

    public void AddLanguageData(ProcessedLanguageData toAdd)
    {
        // Chunks are deduplicated by identifier name with a linear scan, and a second chunk with
        // an existing name is dropped whole even if its strings differ. An accepted chunk adds its
        // strings at once only if a language is already set.
        string identifier = toAdd.GetIdentifierName();

        bool found = false;

        foreach (ProcessedLanguageData pld in m_loadedLanugageDataChunks)
        {
            if (pld.GetIdentifierName() == identifier)
            {
                found = true;
                break;
            }
        }

        if (found == false)
        {
            m_loadedLanugageDataChunks.Add(toAdd);
            AddStrings(toAdd);
        }
    }

    public void Rebuild()
    {
        // Clearing first drops strings of the previous language that the new one lacks. The chunks
        // are then replayed in the order they were added.
        m_currentLanguage.Clear();

        foreach (ProcessedLanguageData pld in m_loadedLanugageDataChunks)
        {
            AddStrings(pld);
        }
    }

    private void AddStrings(ProcessedLanguageData pld)
    {

        // Before any token is set this adds nothing, so chunks added then only show up once
        // SetLanguage calls Rebuild.
        if (!string.IsNullOrEmpty(m_currentLoadedLanguageToken))
        {
            foreach (ProcessedLanguageData.PreProcessedString str in pld.GetLanguage(m_currentLoadedLanguageToken).GetAllStrings())
            {
                m_currentLanguage[str.GetIdentifier()] = str;
            }
        }
    }

    public void SetLanguage(string languageToken, JalreFen.LanguageSelection.SupportedLanguage ls){
        // Nothing happens when the token is unchanged, even if a different SupportedLanguage is
        // passed.
        if (m_currentLoadedLanguageToken != languageToken)
        {
            m_currentLoadedLanguageSelection = ls;
            m_currentLoadedLanguageToken = languageToken;

			//for some reason UK is not working in unity, so we have to flip back to us....
			if(ls.m_cultureInfoString == "en-GB"){

				Debug.Log(System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName.ToLower());
       			// Only the en-GB case consults the machine region. A machine reporting region "us"
       			// gets en-US; any other region gets the requested culture string.
       			if(System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName.ToLower() == "us"){
					s_currentCultureInfo = new System.Globalization.CultureInfo("en-US");
				}else{
					s_currentCultureInfo = new System.Globalization.CultureInfo(ls.m_cultureInfoString);
				}
			}else{
				s_currentCultureInfo = new System.Globalization.CultureInfo(ls.m_cultureInfoString);
			}
            // Rebuild runs before the event so listeners already read strings in the new language.
            Rebuild();

            if (OnLanguageChanged != null)
            {
                OnLanguageChanged.Invoke();
            }
        }
    }

    public static System.Globalization.CultureInfo GetCurrentCultureInfo()
    {
        return s_currentCultureInfo;
    }

    public JalreFen.LanguageSelection.SupportedLanguage GetCurrentLanguageData()
    {
        return m_currentLoadedLanguageSelection;
    }

    public string GetCurrentlyLoadedLanguageToken()
    {
        return m_currentLoadedLanguageToken;
    }

    public ProcessedLanguageData.PreProcessedString GetNamedText(string key)
    {

        // Null, empty and unknown keys all fall back to PreProcessedString.Missing rather than
        // null.
        if (string.IsNullOrEmpty(key))
        {
            return ProcessedLanguageData.PreProcessedString.Missing;
        }

        ProcessedLanguageData.PreProcessedString str = null;

        m_currentLanguage.TryGetValue(key, out str);

        if (str == null)
        {
            str = ProcessedLanguageData.PreProcessedString.Missing;
        }

        return str;

    }
}
