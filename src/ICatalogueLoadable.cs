/// <summary>
/// Contract pairing a getter for an identifier name with an AddToCatalogue action.
/// </summary>
public interface ICatalogueLoadable
{
  string GetIdentifierName();

  void AddToCatalogue();
}
