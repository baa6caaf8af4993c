/*
 * Declares a callback delegate that takes no arguments and returns nothing.
 */
namespace Common
{
    public delegate void ActivatorCallback();
}
