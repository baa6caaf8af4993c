// Stand-in for the Unity engine's UnityEngine.UI namespace. src imports the namespace but uses none of its
// types, so this holds only an empty LayoutRebuilder class to make the namespace exist.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
    }
}
