/*
 * ShowEditor activates the pixel art screen and then sets up the canvas state with the given
 * livery item. Nothing in this class calls it, and its lifecycle methods have empty bodies.
 */
using UnityEngine;

public class PixelArtDebugMenu : MonoBehaviour
{
    [SerializeField] private GameObject m_pixelArtScreen;
	[SerializeField]
	private CustomLiveryCanvasState m_canvasState;
	/// <summary>
	/// Livery items of the type ShowEditor accepts; no code in this class passes them to it.
	/// </summary>
	[SerializeField]
	private ShipUpgradeEquippableLiveryCatalogueItem m_item0;
    [SerializeField]
    private ShipUpgradeEquippableLiveryCatalogueItem m_item1;
    [SerializeField]
    private ShipUpgradeEquippableLiveryCatalogueItem m_item2;

    private void Awake()
    {
    }



    private void ShowEditor(ShipUpgradeEquippableLiveryCatalogueItem item)
	{
        m_pixelArtScreen.SetActive(true);
		m_canvasState.Setup(item);
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

}
