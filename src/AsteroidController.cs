/*
 * Holds a serialized reference to an asteroid damage collider component.
 */
using UnityEngine;

public class AsteroidController : MonoBehaviour
{
    [SerializeField]
    AsteroidDamageCollider m_damageCollider;
}
