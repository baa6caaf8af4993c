using Rewired;
using UnityEngine;

/// <summary>
/// Specific flow of execution for PS4.
/// </summary>
public class PlatformSpecificFlowPS4 : JalreFen.Singleton<PlatformSpecificFlowPS4>, LoadableSystem
{
    void Awake()
    {
        JalreFen.Singleton<SystemLoader>.Instance.RegisterLoadableSystem(this);
    }

    /// <summary>
    /// Checks if load is complete: i.e. returns true immediately.
    /// </summary>
    /// <returns><c>true</c>, if load was completed, <c>false</c> otherwise.</returns>
    public bool IsLoadComplete()
    {
        // Reports the load as complete immediately, so StartLoad and ContinueLoad have nothing to
        // wait for.
        return true;
    }

    [SerializeField]
    private string m_titleId;

    /// <summary>
    /// Starts the load. (Actually does nothing.)
    /// </summary>
    public void StartLoad()
    {
    }

    /// <summary>
    /// Continues the load. (Actually does nothing.)
    /// </summary>
    public void ContinueLoad()
    {
    }

    /// <summary>
    /// Gets the name of the PS4-specific class.
    /// </summary>
    /// <returns>The name.</returns>
    public string GetName()
    {
        return "PS4_SPECIFIC";
    }

    /// <summary>
    /// Gets the dependencies. (Actually does nothing.)
    /// </summary>
    /// <returns>The dependencies.</returns>
    public LoadableSystem[] GetDependencies()
    {
        // Returns null, not an empty array, so callers must handle null when they read
        // dependencies.
        return null;
    }
}
