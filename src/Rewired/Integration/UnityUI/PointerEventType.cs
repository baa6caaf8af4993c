/*
 * Distinguishes mouse pointer events from touch events; Mouse is zero, the default.
 */
namespace Rewired.Integration.UnityUI
{
  public enum PointerEventType
  {
    Mouse,
    Touch,
  }
}
