using UnityEngine;

/// <summary>
/// Runs in edit mode too and holds a public list of renderers.
/// </summary>
[ExecuteInEditMode]
public class tk2dSortingOrder : MonoBehaviour 
{
    public Renderer[] m_renderers = null;

    private void OnEnable()
    {
    }
}
