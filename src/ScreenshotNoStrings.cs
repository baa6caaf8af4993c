/*
 * Pressing K starts a coroutine that captures the screen as a timestamped PNG in a Screenshots
 * folder beside the data path.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;

public class ScreenshotNoStrings : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.K))
        {
            StartCoroutine(DoScreenGrab());
        }
    }
    IEnumerator DoScreenGrab()
    {
        string path = Path.GetFullPath(Application.dataPath + "/../Screenshots");
        // This does nothing when the folder already exists.
        Directory.CreateDirectory(path);
        ScreenCapture.CaptureScreenshot(string.Format(path + "/" + DateTime.Now.ToString("yyyy-dd-M--HH-mm-ss-fff") + "_{0}.png", "STEAM"));
        Debug.Log("Screenshots saved to: " + path);
        yield return null;
    }
}
