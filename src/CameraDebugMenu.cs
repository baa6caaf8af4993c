/*
 * Holds a serialized list of extra UI cameras and defines no behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class CameraDebugMenu : MonoBehaviour
{
    [SerializeField]
    private List<Camera> m_extraUiCameras = new List<Camera>();
}
