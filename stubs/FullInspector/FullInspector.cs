// Stand-in for the Full Inspector package's FullInspector namespace, which the game imports but uses
// nothing from; this empty marker only makes the namespace exist.
namespace FullInspector
{
    internal static class FullInspectorNamespaceMarker
    {
    }
}
