/// <summary>
/// Lists three atmosphere states; HasAtmosphere is first, so it is the default.
/// </summary>
public enum AtmosphereState
{
    HasAtmosphere,
    NoAtmosphere,
    Purging
}
