using System;
using Newtonsoft.Json;
using UnityEngine;

//Container that takes care of Saving, Loading & Serializing a specific type of data
public abstract class GenericSaveDataContainer<T> : MonoBehaviour where T : GenericDataSaveable, new()
{
    private bool m_isLoadedCorrectly = false;
    private T m_currentData = null;

    //Possible return values for the Save function
    public enum SaveError
    {
        NoError = 0,
        NothingToSave,
        SerializationError
    }
    //Possible return values for the Load function
    public enum LoadError
    {
        NoError = 0,
        FileNotFound,
        FileCorrupt,
        FileIsTooNew,
        FileIsOldDevBuild
    }

    public abstract SaveError Save();
    public abstract LoadError Load();
    public abstract SaveError New();

    /// <summary>
    /// Invoked when the data is was reloaded from storage.
    /// </summary>
    public event Action OnDataReloaded;

    /// <summary>
    /// Explicitly mark the data as reloaded even if the load process
    /// did not take place.
    /// Note that this will cause the OnDataReloaded step to invoke.
    /// </summary>
    public void MarkDataReloaded()
    {
        if (OnDataReloaded != null)
        {
            OnDataReloaded();
        }
    }

    // Fakes an unloaded save status. Additional processing is required to
    // reload the save data back.
    public void Invalidate()
    {
        m_isLoadedCorrectly = false;
        // After this, Save returns NothingToSave until Load or CreateNew supplies data again.
        m_currentData = default(T);
    }

    //Returns the currently active instance of Data
    public T GetData ()
    {
        return m_currentData;
    }

    //Returns true if there is a currently active instance of Data that has been loaded or newly created. Returns false if there is no active instance of Data
    public bool IsLoaded()
    {
        return m_isLoadedCorrectly;
    }

    //This should only be overridden if you deliberately want to break compatibility of old & new data - used to host demos for example
    public virtual int GetDevelopmentMinimumVersion()
    {
        return 0;
    }

    //Protected Save function that serializes the currently active data instance if there is one
    protected SaveError Save(string toFilename, bool saveFutureVersion)
    {
        if (m_currentData != null)
        {
            try
            {
                if (!saveFutureVersion)
                {
                    // Stamps the running build's version and an empty DLC list before serializing,
                    // so a later Load compares the file against the build that wrote it.
                    m_currentData.SetVersionNumberDLCs(JalreFen.Singleton<VersionInfo>.Instance.GetVersionNumber(), new string[0] { });
                }
                else
                {
                    // int.MaxValue is above any real build number, so Load on a normal build will
                    // always return FileIsTooNew for this file.
                    m_currentData.SetVersionNumberDLCs(int.MaxValue, new string[0] { });
                }

                //This could fail
                string serializedData = JsonConvert.SerializeObject(m_currentData);

                JalreFen.FileSystem.WriteAllText(toFilename, serializedData);
                return SaveError.NoError;
            }
            catch
            {
                JalreFen.Singleton<LoadingIndicator>.Instance.DoneSaving();
                return SaveError.SerializationError;
            }
        }
        else
        {
            return SaveError.NothingToSave;
        }
    }

	//Protected Load function that loads & deserializes the data, memorizes it as the active data instance to be passed by the GetData function
    protected LoadError Load(string fromFilename)
    {
        string serializedData = JalreFen.FileSystem.Exists(fromFilename) ? JalreFen.FileSystem.ReadAllText(fromFilename) : null;

        if (serializedData != null)
        {
            T loadedData = null;
            try
            {
                //This could fail
                loadedData = JsonConvert.DeserializeObject<T>(serializedData);
            }
            catch
            {
                return LoadError.FileCorrupt;
            }

            // Deserializing the text "null" yields null without throwing, so it is treated as
            // corrupt here too.
            if (loadedData == null)
            {
                return LoadError.FileCorrupt;
            }
            
			//Error handling
			if (loadedData.GetVersionNumber() > JalreFen.Singleton<VersionInfo>.Instance.GetVersionNumber())
            {
                // Kept as the active data, so NewKeepStats can copy its settings.
                m_currentData = loadedData;
                return LoadError.FileIsTooNew;
            }
            else if (loadedData.GetVersionNumber() < GetDevelopmentMinimumVersion())
            {
                return LoadError.FileIsOldDevBuild;
            }
        
            // The flag is set before Upgrade, so an exception thrown by Upgrade leaves the data
            // marked as loaded and listeners not notified.
            m_currentData = loadedData;
            m_isLoadedCorrectly = true;

            // Upgrade runs only after both version checks, so it is always given a stored version
            // between the minimum and the current build.
            m_currentData.Upgrade(m_currentData.GetVersionNumber(), JalreFen.Singleton<VersionInfo>.Instance.GetVersionNumber());

            if (OnDataReloaded != null)
            {
                OnDataReloaded();
            }

            return LoadError.NoError;
        }
        else
        {
            return LoadError.FileNotFound;
        }
    }

    //Creates a new data instance to be used and then serializes it
    protected SaveError CreateNew(string toFilename)
    {
        // The new instance replaces the active data before the write; if serialization or the
        // write throws, it stays active while IsLoaded() keeps its previous value.
        m_currentData = new T();
        
        try
        {
            m_currentData.SetUpNew();
            m_currentData.SetVersionNumberDLCs(JalreFen.Singleton<VersionInfo>.Instance.GetVersionNumber(), new string[0] { });

            //This could fail
            string serializedData = JsonConvert.SerializeObject(m_currentData);

            JalreFen.FileSystem.WriteAllText(toFilename, serializedData);
        
            // Listeners are notified only after the file has been written, so they never see fresh
            // data that failed to save.
            m_isLoadedCorrectly = true;

            if (OnDataReloaded != null)
            {
                OnDataReloaded();
            }

            return SaveError.NoError;
        }
        catch
        {
            return SaveError.SerializationError;
        }
    }
}
