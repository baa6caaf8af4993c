/// <summary>
/// A system the SystemLoader loads at start-up, after the systems it depends on.
/// </summary>
public interface LoadableSystem {
	string GetName();
	LoadableSystem[] GetDependencies();
	void StartLoad();
	void ContinueLoad();
	bool IsLoadComplete();
}
