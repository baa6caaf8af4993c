// Stand-in for the Unity engine's UnityEngine.Windows namespace. src only imports the namespace and uses
// nothing from it, so this holds only an empty Crypto class to make the namespace exist.
namespace UnityEngine.Windows
{
    public static class Crypto
    {
    }
}
