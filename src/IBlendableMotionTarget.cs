/*
 * Contract for objects that report a velocity vector and their Unity Transform.
 */
using UnityEngine;

public interface IBlendableMotionTarget
{
    Vector3 GetVelocity();

    Transform GetTransform();
}
