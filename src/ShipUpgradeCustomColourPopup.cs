using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Popup that edits up to three custom colours of one upgrade slot and saves them as hex strings in
/// the campaign save data.
/// </summary>
public class ShipUpgradeCustomColourPopup : MonoBehaviour
{
	// Token: 0x14000102 RID: 258
	// (add) Token: 0x0600DB39 RID: 56121 RVA: 0x00420414 File Offset: 0x0041E814
	// (remove) Token: 0x0600DB3A RID: 56122 RVA: 0x0042044C File Offset: 0x0041E84C
	public event Action OnColoursChanged;

	// Token: 0x0600DB3B RID: 56123 RVA: 0x00420484 File Offset: 0x0041E884
	private void Awake()
	{
		// The anchor follows the popup layer camera so the popup is laid out against the camera
		// that renders it.
		this.m_cameraAnchor.AnchorCamera = JalreFen.Singleton<UIInteractionStack>.Instance.GetCameraFor(LayerMask.NameToLayer("PopUp")).GetCamera();
		JalreFen.Singleton<BattleStationNavigation>.Instance.SetHidden(true);
		// Picker 0 must exist; pickers 1 and 2 are optional, so one or three pickers are
		// supported.
		this.m_colorPicker[0].OnColorChange += delegate(Color color)
		{
			this.SetColor(0, color);
		};
		if (this.m_colorPicker.Length > 1)
		{
			this.m_colorPicker[1].OnColorChange += delegate(Color color)
			{
				this.SetColor(1, color);
			};
		}
		if (this.m_colorPicker.Length > 2)
		{
			this.m_colorPicker[2].OnColorChange += delegate(Color color)
			{
				this.SetColor(2, color);
			};
		}
	}

	// Token: 0x0600DB3C RID: 56124 RVA: 0x00420581 File Offset: 0x0041E981
	private void OnDestroy()
	{
		JalreFen.Singleton<BattleStationNavigation>.Instance.SetHidden(false);
		// Only the shared colour camera is turned off here; a slot-specific camera keeps running.
		if (this.m_camera != null && !this.m_useCameraSlot)
		{
			this.m_camera.gameObject.SetActive(false);
		}
	}

	// Token: 0x0600DB3D RID: 56125 RVA: 0x004205BC File Offset: 0x0041E9BC
	private void SetColor(int index, Color col)
	{
		// Pickers can fire change events while SetUp seeds them; the flag keeps those from writing
		// to the save.
		if (this.m_initialized)
		{
			// Keys are "Color1" to "Color3", matching what RefreshView reads.
			JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData().SetExtraInfo(this.m_currentSlotReference, "Color" + (index + 1), "#" + ColorUtility.ToHtmlStringRGB(col));
			this.RefreshView();
			if (this.OnColoursChanged != null)
			{
				this.OnColoursChanged();
			}
		}
	}

	// Token: 0x0600DB3E RID: 56126 RVA: 0x00420638 File Offset: 0x0041EA38
	public void SetUp(string slotReference, Dictionary<string, ShipUpgradeCameraReference> allUpgradeCameras, bool useSlotReferenceForCamera)
	{
		if (useSlotReferenceForCamera)
		{
			this.m_useCameraSlot = true;
			// The camera stays null when no entry matches the key, and is then never activated.
			allUpgradeCameras.TryGetValue(slotReference, out this.m_camera);
		}
		else
		{
			this.m_useCameraSlot = false;
			allUpgradeCameras.TryGetValue(this.m_cameraReference, out this.m_camera);
		}
		if (this.m_camera != null)
		{
			this.m_camera.gameObject.SetActive(true);
		}
		this.m_currentSlotReference = slotReference;
		// Colours are read from the save before the pickers are seeded with them.
		this.RefreshView();
		this.m_colorPicker[0].FromColor(this.m_currentColor1);
		if (this.m_colorPicker.Length > 1)
		{
			// With more than one picker a third is assumed to exist as well.
			this.m_colorPicker[1].FromColor(this.m_currentColor2);
			this.m_colorPicker[2].FromColor(this.m_currentColor3);
		}
		// Set last, so every SetColor call before this point is ignored.
		this.m_initialized = true;
	}

	// Token: 0x0600DB3F RID: 56127 RVA: 0x004206F8 File Offset: 0x0041EAF8
	private void RefreshView()
	{
		ShipUpgradeData shipUpgradeData = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData();
		string savedColor1 = shipUpgradeData.GetExtraInfo(this.m_currentSlotReference, "Color1");
		string savedColor2 = shipUpgradeData.GetExtraInfo(this.m_currentSlotReference, "Color2");
		string savedColor3 = shipUpgradeData.GetExtraInfo(this.m_currentSlotReference, "Color3");
		// A missing or unparsable value falls back to white for each of the three colours.
		if (!string.IsNullOrEmpty(savedColor1))
		{
			if (!ColorUtility.TryParseHtmlString(savedColor1, out this.m_currentColor1))
			{
				this.m_currentColor1 = Color.white;
			}
		}
		else
		{
			this.m_currentColor1 = Color.white;
		}
		if (!string.IsNullOrEmpty(savedColor2))
		{
			if (!ColorUtility.TryParseHtmlString(savedColor2, out this.m_currentColor2))
			{
				this.m_currentColor2 = Color.white;
			}
		}
		else
		{
			this.m_currentColor2 = Color.white;
		}
		if (!string.IsNullOrEmpty(savedColor3))
		{
			if (!ColorUtility.TryParseHtmlString(savedColor3, out this.m_currentColor3))
			{
				this.m_currentColor3 = Color.white;
			}
		}
		else
		{
			this.m_currentColor3 = Color.white;
		}
	}

	// Token: 0x0400D323 RID: 54051
	private bool m_initialized;

	// Token: 0x0400D324 RID: 54052
	[SerializeField]
	private string m_cameraReference = "CustomLiveryColours";

	// Token: 0x0400D326 RID: 54054
	private string m_currentSlotReference;

	// Token: 0x0400D327 RID: 54055
	private Color m_currentColor1;

	// Token: 0x0400D328 RID: 54056
	private Color m_currentColor2;

	// Token: 0x0400D329 RID: 54057
	private Color m_currentColor3;

	// Token: 0x0400D32A RID: 54058
	private ShipUpgradeCameraReference m_camera;

	// Token: 0x0400D32B RID: 54059
	[SerializeField]
	private CustomLiveryColorPicker[] m_colorPicker;

	// Token: 0x0400D32C RID: 54060
	[SerializeField]
	private tk2dCameraAnchor m_cameraAnchor;

	// Token: 0x0400D32D RID: 54061
	private bool m_useCameraSlot;
}
