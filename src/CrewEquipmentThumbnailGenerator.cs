/*
 * Declares serialized settings for rendering crew equipment images: a camera, a model root, output
 * width and height, a supersampling factor, a maximum texture import size, and source and save
 * folder paths.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ExecuteInEditMode makes Unity run this component's callbacks in the editor as well as in play
/// mode.
/// </summary>
[ExecuteInEditMode]
public class CrewEquipmentThumbnailGenerator : MonoBehaviour
{
    [SerializeField]
    private Camera m_camera;
    [SerializeField]
    private Transform m_modelRoot;
    [System.Serializable]
    private struct Dimensions
    {
        public int Width;
        public int Height;
    }
    [SerializeField]
    private Dimensions m_dimensions;
    [SerializeField]
    private int m_supersamplingFactor = 4;
    [SerializeField]
    private int m_MaxTextureImportSize = 128;
    [SerializeField]
    private string m_crewEquipmentCatalogueItemsPath = "Assets/_Content/Data/CrewEquipment/";
    [SerializeField]
    private string m_savefolderPath = "/_Content/Textures/CrewEquipmentThumbnailImages/";
    private Dictionary<string, List<string>> m_dataTextureDictionary;
}
