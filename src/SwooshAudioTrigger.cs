using UnityEngine;

/// <summary>
/// Marks a trigger volume in the battle station: the camera plays its swoosh sound when it passes
/// through one.
/// </summary>
public class SwooshAudioTrigger : MonoBehaviour
{
}
