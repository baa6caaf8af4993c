/*
 * Applies the ship's livery texture to a set of shared materials and holds a use reference on the
 * pooled texture for as long as it is applied. Start applies the campaign's ship upgrade data
 * unless SetFromShipUpgrade has already run or this is a photobooth instance. OnDestroy releases
 * the held texture.
 */
using UnityEngine;

public class SetShipLiveryTexture : MonoBehaviour
{
	[SerializeField]
	private SharedMaterialHolder m_sharedMaterialHolder;

	[SerializeField]
	private Material[] m_materialsToUpdate;

	[SerializeField]
	private bool m_isPhotobooth;

	[SerializeField]
	private bool m_isNPC;

	private JalreFen.TexturePool.ActiveTexture m_currentTexture;

	private bool m_isSet;

	private bool m_textureEnabled;

	private void Start()
	{
		if (!m_isSet && !m_isPhotobooth)
		{
			SetFromShipUpgrade(JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData());
		}
	}

	private void OnDestroy()
	{
		if (m_currentTexture != null)
		{
			if (m_isNPC)
			{
				m_currentTexture.StopUsePermanent();
			}
			else
			{
				m_currentTexture.StopUse();
			}
			m_currentTexture = null;
		}
	}

	public void SetFromShipUpgrade(ShipUpgradeData sud)
	{
		m_isSet = true;
		// The previous texture is released before a new one is acquired, so repeated calls keep at
		// most one reference.
		if (m_currentTexture != null)
		{
			m_currentTexture.StopUse();
			m_currentTexture = null;
		}
		if (m_isNPC)
		{
			m_currentTexture = sud.GetLiveryTexture(1f);
		}
		else
		{
			m_currentTexture = sud.GetLiveryTexture(1f);
		}
		m_currentTexture.Use();
		Material[] materialsToUpdate = m_materialsToUpdate;
		foreach (Material mat in materialsToUpdate)
		{
			m_sharedMaterialHolder.GetFor(mat).SetTexture("_Tex0", m_currentTexture.GetTexture());
		}
	}
}
