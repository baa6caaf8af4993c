/*
 * Applies an upgrade loadout to a ship model. Awake caches every ShipUpgradeSystemReference under
 * this object, inactive ones included. OverrideWith sets the livery and gives each reference the
 * item for its slot, so it depends on Awake having run first.
 */
using UnityEngine;

public class ShipGraphics : MonoBehaviour
{
	// Token: 0x0400D3D1 RID: 54225
	[SerializeField]
	private SetShipLiveryTexture m_livery;

	// Token: 0x0400D3D2 RID: 54226
	private ShipUpgradeSystemReference[] m_refs;

	// Token: 0x0600DCC4 RID: 56516 RVA: 0x004299C3 File Offset: 0x00427DC3
	private void Awake()
	{
		this.m_refs = base.GetComponentsInChildren<ShipUpgradeSystemReference>(true);
	}

	// Token: 0x0600DCC5 RID: 56517 RVA: 0x004299D4 File Offset: 0x00427DD4
	public void OverrideWith(ShipUpgradeData upgradeData, bool isPhotobooth = false, int photoBoothlayer = 0)
	{
		this.m_livery.SetFromShipUpgrade(upgradeData);
		foreach (ShipUpgradeSystemReference shipUpgradeSystemReference in this.m_refs)
		{
			// In photobooth mode, references flagged to be ignored are skipped entirely.
			if (!isPhotobooth || !shipUpgradeSystemReference.IgnoreForPhotobooth())
			{
				shipUpgradeSystemReference.SetUp(upgradeData.GetUpgrade(shipUpgradeSystemReference.GetSlotReference()));
				if (isPhotobooth)
				{
					foreach (Transform t in shipUpgradeSystemReference.GetPrefabSpawnNodes())
					{
						t.SetLayerRecursively(photoBoothlayer);
					}
					// When a reference has no spawn nodes, its whole object goes to the photobooth
					// layer instead.
					if (shipUpgradeSystemReference.GetPrefabSpawnNodes().Length == 0)
					{
						shipUpgradeSystemReference.gameObject.SetLayerRecursively(photoBoothlayer);
					}
				}
			}
		}
	}
}
