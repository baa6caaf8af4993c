using System;
using UnityEngine;

/// <summary>
/// One slot entry in the ship upgrade screen's slot list: shows the slot's name and the item
/// installed in it, and reports the slot with its button when clicked. Pooled, so SetUp replaces
/// everything from the previous use.
/// </summary>
public class ShipUpgradeSlotButton : MonoBehaviour
{
	[SerializeField]
	private TwoStateButton m_button;

	[SerializeField]
	private TextSetter m_slotNameText;

	[SerializeField]
	private TextSetter m_itemNameText;

	private ShipUpgradeSpecification.ShipSlotSpecification m_slot;

	private Action<ShipUpgradeSpecification.ShipSlotSpecification, TwoStateButton> m_onSelect;

	private void Awake()
	{
		// Subscribed once here rather than in SetUp, so reuse from the pool doesn't stack handlers.
		m_button.OnClick += delegate
		{
			if (m_onSelect != null)
			{
				m_onSelect(m_slot, m_button);
			}
		};
	}

	public void SetUp(ProcessedLanguageData.ProcessedString slotName, ProcessedLanguageData.ProcessedString itemName, ShipUpgradeSpecification.ShipSlotSpecification slot, Action<ShipUpgradeSpecification.ShipSlotSpecification, TwoStateButton> onSelect)
	{
		m_slot = slot;
		m_onSelect = onSelect;
		m_slotNameText.SetText(slotName);
		SetItem(itemName);
	}

	public ShipUpgradeSpecification.ShipSlotSpecification GetSlot()
	{
		return m_slot;
	}

	public void SetItem(ProcessedLanguageData.ProcessedString itemName)
	{
		m_itemNameText.SetText(itemName);
	}
}
