using UnityEngine;


/// <summary>
/// Activate "UH-OH!" dialogue if a controller has been disconnected during play.
/// </summary>
public class ControllerDisconnectMessageDisplay : MonoBehaviour {
    
    /// <summary>
    /// Dialogue box.
    /// </summary>
    [SerializeField]
    private SetActiveWrapper m_controllerDisconnectedMessage;

    /// <summary>
    /// Checking for if a controller has been disconnected during play.
    /// (Helper method.)
    /// </summary>
    /// <returns><c>true</c>, if any disconnection is detected, <c>false</c> otherwise.</returns>
    bool CheckDisconnects()
    {
        return false;  // No functionality because deemed unnecessary for final version.
    }

    /// <summary>
    /// Enable and disable dialogue box.
    /// </summary>
	void Update () {
        // CheckDisconnects always returns false, so the message is hidden every frame.
        bool disconnected = CheckDisconnects();

        // Runs every Update, so anything else that shows the message is reverted on the next
        // frame.
        m_controllerDisconnectedMessage.SetActiveFast(disconnected);  // Turn on if disconnected, off otherwise.

    }
}
