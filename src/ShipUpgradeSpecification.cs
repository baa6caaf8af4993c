/*
 * Describes a ship's upgrade slots and its random livery rules as an asset. ShipSlotSpecification
 * gives a slot its category, a default or randomly picked item, and a localized label.
 * RandomLiverySetGroup fills a set of slots with one shared item or a mix of items.
 * GetLiverySetGroups picks a random number of groups with no group repeated, no slot reference
 * shared between groups, and after the first pick, no overrun of a budget of slot references.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;

[CreateAssetMenu( menuName = "Space Crew/Ship Specification" )]
public class ShipUpgradeSpecification : ScriptableObject
{
    [System.Serializable]
    public class ShipSlotSpecification
    {
        [SerializeField]
        public string m_slotReferenceName;

        [SerializeField]
        public ShipUpgradeEquippableCatalogueItem.ShipUpgradeCategoryType m_category;

        [SerializeField]
        private ShipUpgradeEquippableCatalogueItem m_defaultItem;

        [SerializeField]
        private ShipUpgradeEquippableCatalogueItem[] m_randomItems;

        [SerializeField]
        public string[] m_defaultAdditionalKeys;

        [SerializeField]
        [NamedText]
        public string m_namedText;

        [SerializeField]
        [NamedText]
        public string[] m_substitutions;

		[SerializeField]
		public bool m_defaultFlipSlot;

        public ShipUpgradeEquippableCatalogueItem GetDefaultItem()
        {
            // When random items exist, the default item is ignored and each call can return a
            // different item.
            if( m_randomItems == null || m_randomItems.Length == 0 )
            {
                return m_defaultItem;
            }
            else
            {
                return m_randomItems[Random.Range( 0, m_randomItems.Length )];
            }
        }

        public ProcessedLanguageData.ProcessedString GetFullString()
        {
            // Each substitution's named text is processed and passed, in order, into the slot
            // label's text.
            if( m_substitutions.Length == 0 )
            {
                return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText( m_namedText ).GetProcessed();
            }
            else
            {
                ProcessedLanguageData.ProcessedString[] subs = new ProcessedLanguageData.ProcessedString[m_substitutions.Length];

                for( int i = 0; i < m_substitutions.Length; i++ )
                {
                    subs[i] = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText( m_substitutions[i] ).GetProcessed();
                }

                return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText( m_namedText ).GetProcessed( subs );
            }
        }
    }

    [System.Serializable]
    public class RandomLiverySetGroup
    {
        [SerializeField]
        public string[] m_slotReferences;

        [SerializeField]
        public ShipUpgradeEquippableCatalogueItem[] m_randomItemsMustMatch;

        [SerializeField]
        public ShipUpgradeEquippableCatalogueItem[] m_randomItemsNonMatching;

		public ShipUpgradeEquippableCatalogueItem[] GetItems()
		{
            // A single draw across both arrays picks the mode; with 2 matching and 3 non-matching
            // items, indices 0–1 (40%) give every slot the same matching item, and 2–4 give the
            // mixed result.
            int randomIndex = Random.Range( 0, m_randomItemsMustMatch.Length + m_randomItemsNonMatching.Length );

            if( randomIndex < m_randomItemsMustMatch.Length )
            {
                ShipUpgradeEquippableCatalogueItem[] items = new ShipUpgradeEquippableCatalogueItem[m_slotReferences.Length];

                for( int i = 0; i < items.Length; i++ )
                {
                    items[i] = m_randomItemsMustMatch[randomIndex];
                }

                return items;
            }
            else
            {
                ShipUpgradeEquippableCatalogueItem[] items = new ShipUpgradeEquippableCatalogueItem[m_slotReferences.Length];

                for( int i = 0; i < items.Length; i++ )
                {
                    // Slot 0 always takes a random non-matching item; each later slot has a 50%
                    // chance of its own random pick and otherwise copies slot 0.
                    if( i != 0 )
                    {
						if( Random.Range( 0f, 1f ) < 0.5f )
						{
							items[i] = m_randomItemsNonMatching[Random.Range( 0, m_randomItemsNonMatching.Length )];
						}
						else
						{
							items[i] = items[0];
						}
                    }
                    else
                    {
                        items[i] = m_randomItemsNonMatching[Random.Range( 0, m_randomItemsNonMatching.Length )];
                    }
                }

                return items;
            }
		}
    }

	[SerializeField]
	private string m_playerShipNameFormat = "playership_default_name_{0}";

	[SerializeField]
	private int m_maxShipNames = 16;

    [SerializeField]
    private ShipSlotSpecification[] m_shipUpgradeSlots;

    [SerializeField]
    private RandomLiverySetGroup[] m_liverySetGroups;

    [SerializeField]
    private RandomLiverySetGroup[] m_liverySetGroupsText;

    public List<RandomLiverySetGroup> GetLiverySetGroups( int min, int max, int maxSubItems, bool text )
    {
        List<RandomLiverySetGroup> groupsToUse = new List<RandomLiverySetGroup>();

	    // Integer Random.Range excludes its maximum, so max + 1 makes max reachable; min 1 and max
	    // 3 give 1, 2 or 3 groups.
	    int numArtToGet = Random.Range( min, max + 1 );

		if( numArtToGet == 0 )
		{
			return groupsToUse;
		}

        List<RandomLiverySetGroup> allGroups = new List<RandomLiverySetGroup>();

        if( text )
        {
            allGroups.AddRange( m_liverySetGroupsText );
        }
        else
        {
            allGroups.AddRange( m_liverySetGroups );
        }

        List<string> alreadyUsedSubItemsNum = new List<string>();

        do
        {
            // The first pick is not checked against the budget, so a group with more references
            // than maxSubItems can still be chosen first and ends the loop.
            int groupIndex = Random.Range( 0, allGroups.Count );

			RandomLiverySetGroup group = allGroups[groupIndex];

			groupsToUse.Add( group );

			allGroups.Remove( group );

			foreach( string slotItemUsed in group.m_slotReferences )
			{
				alreadyUsedSubItemsNum.Add( slotItemUsed );
			}

			// Stops once enough groups are chosen, the reference budget is used up, or no
			// candidates remain.
			if( groupsToUse.Count >= numArtToGet || alreadyUsedSubItemsNum.Count >= maxSubItems || allGroups.Count == 0 )
			{
				break;
			}

			// Strip out all others that blow the budget
			List<RandomLiverySetGroup> toRemoveDueToBudget = new List<RandomLiverySetGroup>();

			foreach( RandomLiverySetGroup checkGroup in allGroups )
			{
				// With maxSubItems 4 after a first group using 3 references, a remaining group
				// with 2 references is pruned (3 + 2 > 4); one with 1 reference survives unless it
				// repeats a used slot.
				if( checkGroup.m_slotReferences.Length + alreadyUsedSubItemsNum.Count > maxSubItems )
				{
					toRemoveDueToBudget.Add( checkGroup );
				}
				else
				{
					// If there is any overlaps, remove it too
					foreach( string checkRef in checkGroup.m_slotReferences )
					{
						if( alreadyUsedSubItemsNum.Contains( checkRef ) )
						{
							toRemoveDueToBudget.Add( checkGroup );
							break;
						}
					}
				}
			}

			foreach( RandomLiverySetGroup strip in toRemoveDueToBudget )
			{
				allGroups.Remove( strip );
			}
        }
        while( allGroups.Count > 0 );

        return groupsToUse;
    }

	public string GetRandomShipName()
	{
		// Integer Random.Range excludes its maximum, so with 16 names the number substituted into
		// the format is 0 to 15.
		return string.Format( m_playerShipNameFormat, Random.Range( 0, m_maxShipNames ) );
	}

	public ShipSlotSpecification[] GetAllSlots()
	{
		return m_shipUpgradeSlots;
	}

	public bool IsFlipSlot( string slotReference )
	{
		// The first slot with a matching reference decides; an unknown reference returns false.
		foreach( ShipSlotSpecification slot in m_shipUpgradeSlots )
		{
			if( slot.m_slotReferenceName == slotReference )
			{
				return slot.m_defaultFlipSlot;
			}
		}

		return false;
	}
}
