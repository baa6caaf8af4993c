/*
 * Abstract base that lets extinguishers find any fire through GetComponent.
 */
using JalreFen;
using UnityEngine;

public abstract class IFire : MonoBehaviour
{
    public abstract bool IsOnFire();

    public abstract bool PartExtinguish(float extinguishAmount);
    public abstract void DoExtinguishImmediate();
}
