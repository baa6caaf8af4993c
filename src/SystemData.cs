/*
 * Holds the player's persisted settings: inversion, volumes, sensitivities, stats without a Steam
 * backend, and the crew and ship used for a statue. Json.NET writes only the fields marked as
 * properties. Every mutator raises an unserialised dirty flag, and SystemDataContainer.Save writes
 * only while that flag is set and clears it after a successful write. Sensitivities are kept as
 * 0..1 values, one set for mouse and one for controller. Which set a getter or setter uses depends
 * on whether the UIInteractionStack singleton is currently a controller stack.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class SystemData : GenericDataSaveable
{
	[JsonProperty] bool m_invertY = false;
	[JsonProperty] private bool m_muteMusic = false;
    [JsonProperty] private bool m_horizontalInvertInBomber = false;

    [JsonProperty] private float m_sensitivityTargeting = 0.5f;
    [JsonProperty] private float m_sensitivityCamera = 0.5f;
    [JsonProperty] private float m_sensitivityInternalCamera = 0.5f;
    [JsonProperty] private float m_sensitivityTargetingController = 0.5f;
    [JsonProperty] private float m_sensitivityCameraController = 0.5f;
    [JsonProperty] private float m_sensitivityInternalCameraController = 0.5f;
    [JsonProperty] private float m_musicVolume = 0.9f;
    [JsonProperty] private float m_sfxVolume = 1f;
    /// <summary>
    /// GetStatFor and SetStatFor recreate this dictionary when it is null, so both tolerate a load
    /// that leaves it unset.
    /// </summary>
    [JsonProperty] private Dictionary<string, int> m_nonSteamStats = new Dictionary<string, int>();
    [JsonProperty] bool m_noVibration = false;
    [JsonProperty] bool m_blockHints = false;
	[JsonProperty] bool m_useGyroAim = false;
	[JsonProperty] bool m_useInvertYGyroAim = false;
    [JsonProperty] bool m_cameraShake = true;
    [JsonProperty] bool m_hasCompletedGame = false;
    /// <summary>
    /// Snapshot taken when the game is completed; once m_hasCompletedGame is set, the statue
    /// getters return this instead of the last-played pair.
    /// </summary>
    [JsonProperty] List<CrewMemberData> m_completionCrew = new List<CrewMemberData>();
    [JsonProperty] ShipUpgradeData m_completionShip = null;

    [JsonProperty] List<CrewMemberData> m_lastPlayedCrew = new List<CrewMemberData>();
    [JsonProperty] ShipUpgradeData m_lastPlayedShip = null;
    [JsonProperty] bool m_useSmallUI = false;

    /// <summary>
    /// Has no JsonProperty, so it is never saved; it only tells the container whether a write is
    /// needed.
    /// </summary>
    bool m_isDirty = false;

    /// <summary>
    /// Copies every persisted field from another instance. The dictionary, the lists and the ship
    /// objects are assigned by reference, so both instances share them afterwards. The result is
    /// marked dirty so the next Save writes it.
    /// </summary>
    public void CopyBase(SystemData original)
    {
        m_invertY = original.m_invertY;
        m_muteMusic = original.m_muteMusic;
        m_sensitivityTargeting = original.m_sensitivityTargeting;
        m_sensitivityCamera = original.m_sensitivityCamera;
        m_sensitivityInternalCamera = original.m_sensitivityInternalCamera;
        m_sensitivityTargetingController = original.m_sensitivityTargetingController;
        m_sensitivityCameraController = original.m_sensitivityCameraController;
        m_sensitivityInternalCameraController = original.m_sensitivityInternalCameraController;
        m_horizontalInvertInBomber = original.m_horizontalInvertInBomber;
        m_musicVolume = original.m_musicVolume;
        m_sfxVolume = original.m_sfxVolume;
        m_nonSteamStats = original.m_nonSteamStats;
        m_noVibration = original.m_noVibration;
        m_blockHints = original.m_blockHints;
        m_useGyroAim = original.m_useGyroAim;
        m_useInvertYGyroAim = original.m_useInvertYGyroAim;
        m_cameraShake = original.m_cameraShake;
        m_hasCompletedGame = original.m_hasCompletedGame;
        m_completionCrew = original.m_completionCrew;
        m_completionShip = original.m_completionShip;
        m_lastPlayedCrew = original.m_lastPlayedCrew;
        m_lastPlayedShip = original.m_lastPlayedShip;
        m_useSmallUI = original.m_useSmallUI;

        m_isDirty = true;
    }

    public bool IsDirty()
    {
        return m_isDirty;
    }

    public void ClearDirtyFlag()
    {
        m_isDirty = false;
    }

    /// <summary>
    /// Rebuilds each crew member and the ship through constructors that take an existing instance,
    /// rather than storing the caller's objects. The list is cleared first, so the result holds
    /// only the new crew.
    /// </summary>
    public void SetLastPlayedCrew(List<CrewMemberData> crew, ShipUpgradeData sud)
    {
        if (m_lastPlayedCrew == null)
        {
            m_lastPlayedCrew = new List<CrewMemberData>();
        }
        
        m_lastPlayedCrew.Clear();
        
        foreach (CrewMemberData cmd in crew)
        {
            m_lastPlayedCrew.Add(new CrewMemberData(cmd));
        }

        m_lastPlayedShip = new ShipUpgradeData(sud);

        m_isDirty = true;
    }

    public void SetCompletionCrew(List<CrewMemberData> crew, ShipUpgradeData sud)
    {
        if (m_completionCrew == null)
        {
            m_completionCrew = new List<CrewMemberData>();
        }

        m_completionCrew.Clear();
        // Nothing in this class sets this back to false, so once set, GetStatueCrew and
        // GetStatueShip keep returning the completion snapshot.
        m_hasCompletedGame = true;
        foreach (CrewMemberData cmd in crew)
        {
            m_completionCrew.Add(new CrewMemberData(cmd));
        }

        m_completionShip = new ShipUpgradeData(sud);
        m_isDirty = true;
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, and changes made through it do not mark the data
    /// dirty.
    /// </summary>
    public List<CrewMemberData> GetStatueCrew()
    {
        if (m_hasCompletedGame)
        {
            return m_completionCrew;
        }

        return m_lastPlayedCrew;
    }

    public ShipUpgradeData GetStatueShip()
    {
        if (m_hasCompletedGame)
        {
            return m_completionShip;
        }

        return m_lastPlayedShip;
    }

    public bool HasCompletedGame()
    {
        return m_hasCompletedGame;
    }

    /// <summary>
    /// Sets data fresh to init values
    /// </summary>
    public override void SetUpNew()
    {
        m_useGyroAim = false;
        if (Screen.height < 1080)
        {
            // fullscreen 720p sets UI scale automatically to be low res
            // we want players to manually opt in to UI scale change if they can for targeting reasons
            m_useSmallUI = false;
        }
        else
        {
            m_useSmallUI = true;
        }
        // Marked dirty so the first Save writes the freshly initialised file.
        m_isDirty = true;
    }

    /// <summary>
    /// Do any data modification required to upgrade from fromVersion to toVersion
    /// </summary>
    public override void Upgrade(int fromVersion, int toVersion)
    {
        // Only saves older than this version threshold are touched. Their three mouse
        // sensitivities are reset to 0.5 and the UI size is picked the same way as in SetUpNew,
        // while controller sensitivities are left as loaded.
        if (fromVersion < 10128)
        {
            // this has to be done here as json won't serialise partial data and the default for floats
            // in json is 0. We can just update them here though
            m_sensitivityInternalCamera = 0.5f;
            m_sensitivityCamera = 0.5f;
            m_sensitivityTargeting = 0.5f;
            if (Screen.height < 1080)
            {
                // fullscreen 720p sets UI scale automatically to be low res
                // we want players to manually opt in to UI scale change if they can for targeting reasons
                m_useSmallUI = false;
            }
            else
            {
                m_useSmallUI = true;
            }
            m_isDirty = true;
        }
    }

	public float GetMusicVolume()
	{
        return m_musicVolume;
	}

	public float GetSFXVolume()
	{
		return m_sfxVolume;
	}

	public bool AllowVibration()
	{
		return !m_noVibration;
	}

	public bool GetSmallUI()
    {
        return m_useSmallUI;
    }

	public void SetSmallUI(bool smallUI)
	{
		m_isDirty = true;
        m_useSmallUI = smallUI;
	}

	public void SetAllowVibration(bool allow)
	{
		m_isDirty = true;
		m_noVibration = !allow;
	}

    public bool GetInvertYMotionAiming()
    {
        return m_useInvertYGyroAim;
    }

    public void SetInvertYMotionAiming(bool inv)
	{
        m_isDirty = true;
        m_useInvertYGyroAim = inv;
    }

    public void SetHintsAllowed(bool allowed)
	{
        m_isDirty = true;
        m_blockHints = !allowed;
	}

    public bool BlockHints()
	{
        return m_blockHints;
	}

    public bool UseGyroAim()
	{
        return m_useGyroAim;
	}

    public void SetGyroAim(bool allowed)
	{
        m_isDirty = true;
        m_useGyroAim = allowed;
	}

	public int GetStatFor(string key)
	{
        if (m_nonSteamStats == null)
        {
            m_nonSteamStats = new Dictionary<string, int>();
        }

		int val = 0;
		// TryGetValue leaves val at 0 when the key is missing, so an unknown stat reads as 0.
		m_nonSteamStats.TryGetValue(key, out val);
		return val;
	}

    public void SetStatFor(string key, int val)
    {
		if (m_nonSteamStats == null)
		{
			m_nonSteamStats = new Dictionary<string, int>();
		}

		// The indexer adds a new key or overwrites an existing one.
		m_nonSteamStats[key] = val;
		m_isDirty = true;
	}

    public void SetMusicVolume(float vol)
	{
        // Unlike the boolean setters, the volume setters mark the data dirty only when the value
        // actually changes, using exact float comparison.
        if (m_musicVolume != vol)
        {
            m_isDirty = true;
            m_musicVolume = vol;
        }
    }

    public void SetSFXVolume(float vol)
	{
        if (m_sfxVolume != vol)
        {
            m_isDirty = true;
            m_sfxVolume = vol;
        }
	}
	    
    public void SetInvert(bool invert)
    {
        m_isDirty = true;
        m_invertY = invert;
    }

    public bool GetInvert()
    {
        return m_invertY;
    }

    public bool GetMusic()
    {
        return !m_muteMusic;
    }

	/// <summary>
	/// Output ranges for each sensitivity. The Actual getters map the stored 0..1 value into these
	/// ranges, with separate ranges for controller input.
	/// </summary>
	const float c_minTaggingSensitivity = 0.1f;
	const float c_maxTaggingSensitivity = 2.25f;

	const float c_minInternalCamSensitivity = 0.05f;
	const float c_maxInternalCamSensitivity = 1f;

	const float c_minOrbitCamSensitivity = 0.1f;
	const float c_maxOrbitCamSensitivity = 3f;

	const float c_minTaggingSensitivityController = 0.25f;
	const float c_maxTaggingSensitivityController = 1.5f;

	const float c_minInternalCamSensitivityController = 0.15f;
	const float c_maxInternalCamSensitivityController = 0.65f;

	const float c_minOrbitCamSensitivityController = 0.5f;
	const float c_maxOrbitCamSensitivityController = 2f;

	public float GetSensitivityTargetingNormalised()
    {
        if (JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
        {
            return m_sensitivityTargetingController;
        }
        
        return m_sensitivityTargeting;
    }

    /// <summary>
    /// Squares the stored value and then interpolates, so low slider positions change slowly. A
    /// stored 0.5 becomes 0.25, which gives 0.1 + 2.15 × 0.25 = 0.6375 for mouse and 0.25 + 1.25 ×
    /// 0.25 = 0.5625 for controller.
    /// </summary>
    public float GetSensitivityTargetingActual()
    {
        // controller
        if (JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
        {
			return Mathf.Lerp(c_minTaggingSensitivityController, c_maxTaggingSensitivityController, Mathf.Pow(m_sensitivityTargetingController, 2f));
		}

        return Mathf.Lerp(c_minTaggingSensitivity, c_maxTaggingSensitivity, Mathf.Pow(m_sensitivityTargeting, 2f));
    }

	public float GetSensitivityCameraNormalised()
	{
		if (JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
		{
			return m_sensitivityCameraController;
		}

		return m_sensitivityCamera;
	}

	public float GetSensitivityCameraActual()
	{
		// controller
		if (JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
		{
			return Mathf.Lerp(c_minOrbitCamSensitivityController, c_maxOrbitCamSensitivityController, Mathf.Pow(m_sensitivityCameraController, 2f));
		}

		return Mathf.Lerp(c_minOrbitCamSensitivity, c_maxOrbitCamSensitivity, Mathf.Pow(m_sensitivityCamera, 2f));
	}

	public float GetSensitivityInternalCameraNormalised()
	{
		if (JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
		{
			return m_sensitivityInternalCameraController;
		}

		return m_sensitivityInternalCamera;
	}

	public float GetSensitivityInternalCameraActual()
	{
		// controller
		if (JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
		{
			return Mathf.Lerp(c_minInternalCamSensitivityController, c_maxInternalCamSensitivityController, Mathf.Pow(m_sensitivityInternalCameraController, 2f));
		}

		return Mathf.Lerp(c_minInternalCamSensitivity, c_maxInternalCamSensitivity, Mathf.Pow(m_sensitivityInternalCamera, 2f));
	}

	public void SetSensitivityTargeting(float amt)
    {
        // Input is clamped to 0..1, so 1.3 is stored as 1. Only the field for the current input
        // mode changes, and the data is marked dirty only when the stored value differs.
        float clampedAmt = Mathf.Clamp01(amt);
        if (JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
        {
            if (m_sensitivityTargetingController != clampedAmt)
            {
                m_sensitivityTargetingController = clampedAmt;
                m_isDirty = true;
            }
        }
        else
        {

            if (m_sensitivityTargeting != clampedAmt)
            {
                m_sensitivityTargeting = clampedAmt;
                m_isDirty = true;
            }
        }
    }

	public void SetSensitivityCamera(float amt)
	{
		float clampedAmt = Mathf.Clamp01(amt);
		if (JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
		{
			if (m_sensitivityCameraController != clampedAmt)
			{
				m_sensitivityCameraController = clampedAmt;
				m_isDirty = true;
			}
		}
		else
		{
			if (m_sensitivityCamera != clampedAmt)
			{
				m_sensitivityCamera = clampedAmt;
				m_isDirty = true;
			}
		}
	}

	public void SetSensitivityInternalCamera(float amt)
	{
		float clampedAmt = Mathf.Clamp01(amt);
		if (JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
		{
			if (m_sensitivityInternalCameraController != clampedAmt)
			{
				m_sensitivityInternalCameraController = clampedAmt;
				m_isDirty = true;
			}
		}
		else
		{
			if (m_sensitivityInternalCamera != clampedAmt)
			{
				m_sensitivityInternalCamera = clampedAmt;
				m_isDirty = true;
			}
		}
	}

	/// <summary>
	/// Returns 1 when the flag is set and -1 otherwise, so the default of false gives -1.
	/// </summary>
	public int GetInsideBomberHorizontalMultiplier()
    {
        if (m_horizontalInvertInBomber)
        {
            return 1;
        }

        return -1;
    }

    public void SetHorizontalZoomedFlip(bool hzoomFlip)
    {
        m_isDirty = true;
        m_horizontalInvertInBomber = hzoomFlip;
    }

    public bool GetHorizontalZoomedFlip()
    {
        return m_horizontalInvertInBomber;
    }

    public void SetMusic(bool musicOn)
    {
        m_isDirty = true;
        m_muteMusic = !musicOn;
    }

    public bool AllowCameraShake()
    {
        return m_cameraShake;
    }

    /// <summary>
    /// Flips the current value rather than setting it, so calling it twice restores the original.
    /// </summary>
    public void ToggleCameraShake()
    {
        m_isDirty = true;
        m_cameraShake = !m_cameraShake;
    }
}

/// <summary>
/// Saves and loads SystemData under one fixed file name through the generic save container.
/// </summary>
public class SystemDataContainer : GenericSaveDataContainer<SystemData> {

    [SerializeField]
    private string m_filename = "SpaceCrew_System.dat";

    /// <summary>
    /// The dirty flag is cleared only on SaveError.NoError, so a failed save is retried on the next
    /// call. Clean data reports NothingToSave and nothing is written.
    /// </summary>
    public override SaveError Save()
	{
        if (GetData().IsDirty())
        {
            SaveError err = Save(m_filename, false);
            if (err == SaveError.NoError)
            {
                GetData().ClearDirtyFlag();
            }
            return err;
        }
        return SaveError.NothingToSave;
	}

    /// <summary>
    /// Writes regardless of the dirty flag, with true as the second argument, and leaves the flag
    /// unchanged.
    /// </summary>
    public void SaveDebug()
    {
        Save(m_filename, true);
    }

	public override LoadError Load()
	{
		LoadError err = Load(m_filename);

		// Only a corrupt file falls back to the file name with ".backup" added. The backup's
		// result replaces the first error, and any other error is returned unchanged.
		if (err == LoadError.FileCorrupt)
		{
			err =  Load(m_filename+".backup");
        }

		return err;
	}

    public override SaveError New()
    {
        return CreateNew(m_filename);
    }

    public void NewKeepStats()
    {
        // The old data must be fetched before CreateNew, because GetData returns the new instance
        // afterwards; CopyBase then carries every persisted setting and stat into it.
        SystemData oldData = GetData();
        CreateNew(m_filename);
        GetData().CopyBase(oldData);
        MarkDataReloaded();
    }
}
