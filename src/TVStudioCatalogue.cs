using System.Collections.Generic;

/// <summary>
/// Every TV news item, by identifier. Items register themselves through AddToCatalogue.
/// </summary>
public class TVStudioCatalogue : JalreFen.Singleton<TVStudioCatalogue>
{
    private Dictionary<string, TVStudioCatalogueItem> m_allItems = new Dictionary<string, TVStudioCatalogueItem>();

    public void AddItem(TVStudioCatalogueItem item)
    {
        m_allItems[item.GetIdentifierName()] = item;
    }

    /// <summary>
    /// Null for an unknown identifier.
    /// </summary>
    public TVStudioCatalogueItem GetItem(string identifier)
    {
        TVStudioCatalogueItem item;
        m_allItems.TryGetValue(identifier, out item);
        return item;
    }
}
