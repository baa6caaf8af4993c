/*
 * Breaks a fighter into flying debris when DoDestroy is called. The fighter's serialized part
 * objects are dealt at random among a random number of pooled detachable pieces, and each piece is
 * launched along the average direction of its parts. Start must run first because it caches the
 * prefab's instance ID for pool lookups. A different explosion effect plays when the fighter
 * breaks into no pieces.
 */
using UnityEngine;
using System.Collections.Generic;
using JalreFen;

public class FighterDestroyDivider : MonoBehaviour
{
    [SerializeField]
	private GameObject m_detachablePrefab;
	[SerializeField]
	private GameObject[] m_reparentableObjects;
	[SerializeField]
	private Vector3[] m_localReparentablePositions;
    [SerializeField]
    private int m_minBreaks = 2;
    [SerializeField]
    private bool m_ignoreOneBreaks;
    [SerializeField]
    private CommonObjectPoolReferences.ExplosionType m_explosionType;
    [SerializeField]
    private CommonObjectPoolReferences.ExplosionType m_explosionTypeZeroBreaks;
    [SerializeField]
    private TargetIdentifier m_targetIdentifier;
    [SerializeField]
    private Transform m_trickNodeOptional;
    /// <summary>
    /// Cached in Start and passed with the prefab to the pool manager when pieces are spawned.
    /// </summary>
    private int m_orDetachablePrefab;

    void Start()
    {
        m_orDetachablePrefab = m_detachablePrefab.GetInstanceID();
        int usablePositions = m_localReparentablePositions.Length;
        int breaks = m_reparentableObjects.Length;
    }

    private void OnDrawGizmos()
    {
        // Editor-only aid: each part's local position is drawn as a small wire sphere in world
        // space.
        foreach(Vector3 pos in m_localReparentablePositions)
        {
            Gizmos.DrawWireSphere(transform.localToWorldMatrix.MultiplyPoint(pos), 0.25f);
        }
    }


	public void DoDestroy()
	{
        // Example: with m_minBreaks 2 and 5 part objects, the result is 2, 3 or 4 pieces.
        int numberOfPieces = UnityEngine.Random.Range(m_minBreaks, m_reparentableObjects.Length); //random is between min inclusive and max exclusive
        // A single piece is replaced by a coin flip between no break at all and two pieces.
        if(numberOfPieces==1 && m_ignoreOneBreaks)
        {
            if(UnityEngine.Random.Range(0, 2) == 1)
            {
                numberOfPieces = 0;
            }
            else
            {
                numberOfPieces = 2;
            }
        }
        if (numberOfPieces != 0)
        {
            // Working copies, so removing entries during the deal leaves the serialized arrays
            // untouched.
            List<GameObject> reparentedObjectsLocal = new List<GameObject>(m_reparentableObjects);
            List<Vector3> reparentablePositionsLocal = new List<Vector3>(m_localReparentablePositions);

            // With a trick node set, the stored positions are read as local to that node and
            // converted into this object's local space.
            if (m_trickNodeOptional != null)
            {
                for(int i = 0; i < reparentablePositionsLocal.Count; ++i)
                {
                    reparentablePositionsLocal[i] = this.transform.worldToLocalMatrix.MultiplyPoint(m_trickNodeOptional.localToWorldMatrix.MultiplyPoint(reparentablePositionsLocal[i])); //destination node * world * dest space
                }
            }

            List<int> partsPerPiece = new List<int>();
            List<GameObject> objectsAndParents = new List<GameObject>();
            List<Vector3> positionVectors = new List<Vector3>();

            //make objects
            for (int i = 0; i < numberOfPieces; ++i)
            {
                GameObject objAndParent = Singleton<PoolManager>.Instance.GetFromPoolNoReparent(m_detachablePrefab, m_orDetachablePrefab);
                objAndParent.transform.parent = Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(false);
                objAndParent.transform.SetPositionAndRotation(transform.position, transform.rotation);
                objectsAndParents.Add(objAndParent);
                positionVectors.Add(Vector3.zero);
                partsPerPiece.Add(0);
            }

            //randomly distribute reparentables evenly between these objects
            while (reparentedObjectsLocal.Count > 0)
            {
                // Round-robin deal: each pass gives every piece one random remaining part, so
                // counts differ by at most one (5 parts over 2 pieces gives 3 and 2).
                for (int i = 0; i < numberOfPieces; ++i)
                {
                    if (reparentedObjectsLocal.Count > 0)
                    {
                        int index = UnityEngine.Random.Range(0, reparentedObjectsLocal.Count);
                        reparentedObjectsLocal[index].transform.parent = objectsAndParents[i].transform;
                        // The position list is indexed in step with the object list, so it must
                        // hold at least as many entries as there are part objects; both lists drop
                        // the same index below.
                        positionVectors[i] += reparentablePositionsLocal[index];
                        ++partsPerPiece[i];
                        reparentedObjectsLocal.RemoveAt(index);
                        reparentablePositionsLocal.RemoveAt(index);
                    }
                }
            }

            //start physics on each object
            for (int i = 0; i < numberOfPieces; ++i)
            {
                if (partsPerPiece[i] > 0)
                {
                    // Parts whose positions cancel out would give no direction to normalize, so a
                    // random one is used instead.
                    if (positionVectors[i].magnitude == 0f)
                    {
                        positionVectors[i] = UnityEngine.Random.onUnitSphere;
                    }
                    // The summed part positions, normalized, serve as the outward launch
                    // direction; the fighter's velocity is passed along with a random factor from
                    // 0.5 to 2.
                    objectsAndParents[i].GetComponent<DetachableDestroyableObject>().DoDetach(positionVectors[i].normalized, transform, m_targetIdentifier.GetVelocity(), UnityEngine.Random.Range(0.5f, 2f));
                }
                else
                {
                    // A piece that received no parts is destroyed rather than launched.
                    UnityEngine.Object.Destroy(objectsAndParents[i]);
                }
            }
        }

        CommonObjectPoolReferences moRef = Singleton<CommonObjectPoolReferences>.Instance; 
        moRef.DoFxExplosion(numberOfPieces == 0 ? m_explosionTypeZeroBreaks : m_explosionType, transform.position, 1f);

	}

}
