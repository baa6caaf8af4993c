using Rewired;
using UnityEngine;

/// <summary>
/// Specific flow of execution for Switch.
/// </summary>
public class PlatformSpecificFlowSwitch : JalreFen.Singleton<PlatformSpecificFlowSwitch>, LoadableSystem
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
        // Reports the load as done at once. The start and continue steps below do no work.
        return true;
    }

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
    /// Gets the name of the Switch-specific class.
    /// </summary>
    /// <returns>The name.</returns>
    public string GetName()
    {
        return "[SWITCH_SPECIFIC]";
    }

    /// <summary>
    /// Gets the dependencies. (Actually does nothing.)
    /// </summary>
    /// <returns>The dependencies.</returns>
    public LoadableSystem[] GetDependencies()
    {
        // Null rather than an empty array, so callers reading dependencies must check for null.
        return null;
    }
}
