/*
 * Forwards log, warning and error messages to UnityEngine.Debug. Conditional("DOLOGS") makes the
 * compiler drop each call, argument expressions included, from any build where DOLOGS is not
 * defined.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/*
 * Wrapper around unity debug logs to let them be easily removed from final builds
 * 
 * 
 * */

public static class DebugLogWrapper
{
    [Conditional("DOLOGS")]
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    [Conditional("DOLOGS")]
    public static void LogWarning(object message)
    {
        Debug.LogWarning(message);
    }

    [Conditional("DOLOGS")]
    public static void Log(object message, Object context)
    {
        Debug.Log(message, context);
    }

    [Conditional("DOLOGS")]
    public static void LogWarning(object message, Object context)
    {
        Debug.LogWarning(message, context);
    }

    [Conditional("DOLOGS")]
    public static void LogError(object message)
    {
        Debug.LogError(message);
    }

    [Conditional("DOLOGS")]
    public static void LogError(object message, Object context)
    {
        Debug.LogError(message, context);
    }
}
