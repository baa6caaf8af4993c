using UnityEngine;

/// <summary>
/// Holds the mouse cursor and its positioning.
/// </summary>
public class XboxMouseCursor : MonoBehaviour 
{
    /// <summary>
    /// The cursor.
    /// </summary>
    [SerializeField]
    private SetActiveWrapper m_mouseCursor;

    /// <summary>
    /// The positioning.
    /// </summary>
    [SerializeField]
    private Transform m_positioning;
}
