// Stand-in for the Wingrove audio package's older Wingrove namespace, which the game imports but uses
// nothing from; this empty marker only makes the namespace exist.
namespace Wingrove
{
    internal static class NamespaceMarker
    {
    }
}
