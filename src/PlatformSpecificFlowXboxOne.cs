using Rewired;
using UnityEngine;

/// <summary>
/// Specific flow of execution for Xbox One.
/// </summary>
public class PlatformSpecificFlowXboxOne : JalreFen.Singleton<PlatformSpecificFlowXboxOne>, LoadableSystem
{
    void Awake()
    {
        JalreFen.Singleton<SystemLoader>.Instance.RegisterLoadableSystem(this);
    }

    [SerializeField]
    private GameObject m_signedOutPrompt;

    /// <summary>
    /// Continues the load: i.e. nothing.
    /// </summary>
    public void ContinueLoad()
    {
    }

    /// <summary>
    /// Gets the dependencies: i.e. null.
    /// </summary>
    /// <returns>The dependencies.</returns>
    public LoadableSystem[] GetDependencies()
    {
        // Null rather than an empty array, so callers must check for it before reading
        // dependencies.
        return null;
    }

    /// <summary>
    /// Determines whether this instance is load complete: i.e. return true immediately.
    /// </summary>
    /// <returns><c>true</c> if this instance is load complete; otherwise, <c>false</c>.</returns>
    public bool IsLoadComplete()
    {
        // Reports the load as complete immediately, so StartLoad and ContinueLoad do nothing.
        return true;
    }

    /// <summary>
    /// Starts the load: i.e. nothing.
    /// </summary>
    public void StartLoad()
    {
    }

    /// <summary>
    /// Gets the name of the XB1-specific class.
    /// </summary>
    /// <returns>The name.</returns>
    public string GetName()
    {
        return "PLATFORM_XBOXONE";
    }


}
