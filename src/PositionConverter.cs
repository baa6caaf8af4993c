/*
 * Reads and writes a transform's position, rotation and directions in either world space or the
 * player ship's nav mesh space. With m_canAssumeFastLocal, the transform's local values are used
 * as ship space directly; otherwise each call converts through the ship's ShipSystems methods. In
 * battle station mode no ship is looked up, and the ship-local direction getters return world
 * directions.
 */
using UnityEngine;

/// <summary>
/// This script is responsible for converting to common spaces when working on positions.
/// </summary>
public class PositionConverter : MonoBehaviour
{
    [SerializeField]
    private Transform m_transform;
    [SerializeField]
    private bool m_canAssumeFastLocal;
    [SerializeField]
    private bool m_battleStationMode;

    private ShipSystems m_relatedShip;

    private void Awake()
    {
        // The ship is fetched only here, so the conversion paths rely on Awake having run outside
        // battle station mode.
        if ( !m_battleStationMode )
        {
            m_relatedShip = ContextControl.Instance.GetShipSpawner().GetShipSystems();
        }
    }

    public Vector3 GetWorldPosition()
    {
        return m_transform.position;
    }

    public Vector3 GetForwardInWorld()
    {
        return m_transform.forward;
    }

    public void SetRotationWorld(Quaternion q)
    {
        m_transform.rotation = q;
    }

    public Vector3 GetDirectionInWorld( Vector3 localDirection )
    {
        // The Vector3 becomes a Vector4 with w of zero, so translation is dropped but the
        // transform's rotation and scale still apply.
        return m_transform.localToWorldMatrix * localDirection;
    }


    public Vector3 GetShipLocalPosition()
    {
        if ( m_canAssumeFastLocal )
        {
            // The fast path treats the parent's local space as ship nav mesh space.
            return m_transform.localPosition;
        }
        return m_relatedShip.WorldToNavMeshPoint(GetWorldPosition());
    }

    public Quaternion GetShipLocalRotation()
    {
        if (m_canAssumeFastLocal)
        {
            return m_transform.localRotation;
        }
        return m_relatedShip.WorldRotationToLocalRotation(m_transform.rotation);
    }

    public Vector3 GetShipLocalFowardDirection()
    {
        if (m_battleStationMode)
        {
            return GetForwardInWorld();
        }
        return m_relatedShip.WorldDirectionToNavMeshLocalDirection(GetForwardInWorld());
    }

    public void SetCanAssumeFastLocal(bool canAssume)
    {
        m_canAssumeFastLocal = canAssume;
    }

    public Vector3 GetShipLocalDirection(Vector3 localDirection)
    {
        if (m_battleStationMode)
        {
            return GetDirectionInWorld(localDirection);
        }
        return m_relatedShip.WorldDirectionToNavMeshLocalDirection(GetDirectionInWorld(localDirection));
    }

    public void SetByWorldPosition( Vector3 position )
    {
        m_transform.position = position;
    }

    public void SetByShipLocalPosition(Vector3 shipPos)
    {
        if (m_canAssumeFastLocal)
        {
            m_transform.localPosition = shipPos;
            return;
        }

        m_transform.position = m_relatedShip.NavMeshPointToWorld(shipPos);
    }

    public void SetRotationByShipForwardLookUp(Vector3 shipRelativeForward, bool knockOutY )
    {
        if ( knockOutY )
        {
            // Flattens the direction onto the ship's horizontal plane; for example, (1, 1, 0)
            // becomes (1, 0, 0).
            shipRelativeForward.y = 0;
            shipRelativeForward = shipRelativeForward.normalized;
        }
        if ( m_canAssumeFastLocal )
        {
            var lookRotLocal = Quaternion.LookRotation(shipRelativeForward);
            m_transform.localRotation = lookRotLocal;
        }
        else
        { 
            // The ship's up is converted as well, so the facing stays upright relative to the ship
            // rather than the world.
            var localLookRot = Quaternion.LookRotation(m_relatedShip.NavMeshDirectionToWorldDirection(shipRelativeForward),
                                                        m_relatedShip.NavMeshDirectionToWorldDirection(Vector3.up));
            m_transform.rotation = localLookRot;
        }
    }

    public void RotateTowardsByShipForwardLookUp(Vector3 shipRelativeForward, float maxDegrees, bool knockOutY)
    {
        if (knockOutY)
        {
            shipRelativeForward.y = 0;
            shipRelativeForward = shipRelativeForward.normalized;
        }
        // A zero direction, such as a straight up vector flattened by knockOutY, returns early and
        // leaves rotation unchanged.
        if ( shipRelativeForward.magnitude == 0.0f )
        {
            return;
        }
        if (m_canAssumeFastLocal)
        {
            var lookRotLocal = Quaternion.LookRotation(shipRelativeForward);
            // Turns at most maxDegrees per call, so repeated calls ease toward the target.
            var smoothed = Quaternion.RotateTowards(m_transform.localRotation, lookRotLocal, maxDegrees);
            m_transform.localRotation = smoothed;
        }
        else
        {
            var localLookRot = Quaternion.LookRotation(m_relatedShip.NavMeshDirectionToWorldDirection(shipRelativeForward),
                                                        m_relatedShip.NavMeshDirectionToWorldDirection(Vector3.up));
            var smoothed = Quaternion.RotateTowards(m_transform.rotation, localLookRot, maxDegrees);
            m_transform.rotation = smoothed;
        }
    }

}
