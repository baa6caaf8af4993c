// Stand-in for the Rewired input package's Utils namespace, which the game imports but uses nothing
// from; this empty marker only makes the namespace exist.
namespace Rewired.Utils
{
    internal static class NamespaceMarker
    {
    }
}
