// Stand-in for the I2 Localization package's I2.Loc namespace, which the game imports but uses
// nothing from; this empty marker only makes the namespace exist.
namespace I2.Loc
{
    internal static class I2LocNamespaceMarker
    {
    }
}
