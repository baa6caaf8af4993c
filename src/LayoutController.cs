/*
 * Abstract component whose subclasses each define how to reposition their children.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class LayoutController : MonoBehaviour
{
    public abstract void RepositionChildren();
}
