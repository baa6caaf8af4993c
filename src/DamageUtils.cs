/*
 * Finds which damageable collider a ray, sphere cast or list of hits strikes, and passes the hit
 * on to it. Each cast picks a layer mask from the damage team, fills the next of ten rotating hit
 * arrays and keeps the closest hit whose collider has an accepting DamageableCollider; it then
 * either returns that receiver or builds a DamageHitInfo and calls DoDirectDamage. The list
 * variants run the same selection over hits gathered elsewhere. Splash goes through the two
 * DoSphereDamageSecondary overloads, which receivers call with their pass-through ratio and
 * themselves to skip, and which share one overlap buffer.
 */
using UnityEngine;

public class DamageUtils : JalreFen.Singleton<DamageUtils>
{
	[SerializeField]
	private LayerMask m_damageLayersAll;

	[SerializeField]
	private LayerMask m_damageLayersEnemySource;

	[SerializeField]
	private LayerMask m_damageLayersPlayerSource;

	/// <summary>
	/// Weight of the lerp from the shrunk splash radius back to the full one in
	/// DoSphereDamageSecondary; at 0.8 the overlap radius stays much closer to the full splash
	/// range.
	/// </summary>
	[SerializeField]
	private float m_damageSizeReductionRatio = 0.8f;

	/// <summary>
	/// Ten hit arrays of 255 entries used in turn, so the hits from one cast stay intact through
	/// the next nine casts; a single cast reports at most 255 hits.
	/// </summary>
	private RaycastHit[][] m_results = new RaycastHit[][]
	{
		new RaycastHit[255],
		new RaycastHit[255],
		new RaycastHit[255],
		new RaycastHit[255],
		new RaycastHit[255],
		new RaycastHit[255],
		new RaycastHit[255],
		new RaycastHit[255],
		new RaycastHit[255],
		new RaycastHit[255]
	};

	private Collider[] m_resultsSphere = new Collider[255];

	/// <summary>
	/// Index of the hit array last used; each cast increments it first and wraps 10 to 0, so the
	/// first cast fills array 1.
	/// </summary>
	private int m_hitBuffer;

	private bool m_bufferInUse;

	public LayerMask GetDamageLayersAll()
	{
		return this.m_damageLayersAll;
	}

	public LayerMask GetDamageLayersEnemySource()
	{
		return this.m_damageLayersEnemySource;
	}

	public LayerMask GetDamageLayersPlayerSource()
	{
		return this.m_damageLayersPlayerSource;
	}

	/// <summary>
	/// Scans entries start through start + max - 1 and stops at the first one with no collider,
	/// treating that as the end of the filled hits. Keeps the nearest hit whose DamageableCollider
	/// accepts damage, is external and can stick; with none, returns null, a zero point and a null
	/// collider.
	/// </summary>
	public DamageableCollider GetDamageColliderFromRayStickOnlyFromList(RaycastHit[] hits, int start, int max, DamageInformation.DamageTeam dt, out Vector3 hitPoint, out Collider collider)
	{
		float closestDistance = float.MaxValue;
		DamageableCollider result = null;
		Vector3 closestPoint = Vector3.zero;
		Collider colliderresult = null;

		for (int i = 0; i < max; i++)
		{
			RaycastHit raycastHit = hits[start + i];
			if (!(raycastHit.collider != null))
			{
				break;
			}
			DamageableCollider receiver = raycastHit.collider.GetComponent<DamageableCollider>();
			if (receiver.UnsafeExistsCheck() && receiver.AcceptDamage() && receiver.IsExternalCollider() && receiver.CanStick() && raycastHit.distance < closestDistance)
			{
				closestPoint = raycastHit.point;
				result = receiver;
				closestDistance = raycastHit.distance;
				colliderresult = raycastHit.collider;
			}
		}

		if (result != null)
		{
			hitPoint = closestPoint;
			collider = colliderresult;
			return result;
		}

		collider = null;
		hitPoint = Vector3.zero;
		return null;
	}

	/// <summary>
	/// Sphere cast of radius 0.5 along the normalized direction, so colliders within 0.5 of the ray
	/// line also register; otherwise the same filter and nearest-hit choice as the list version.
	/// </summary>
	public DamageableCollider GetDamageColliderFromRayStickOnly(Vector3 origin, Vector3 direction, float maxDistance, DamageInformation.DamageTeam dt, out Vector3 hitPoint, out Collider collider)
	{
		LayerMask layerMask;
		switch (dt)
		{
		case DamageInformation.DamageTeam.All:
		default:
			layerMask = this.m_damageLayersAll;
			break;
		case DamageInformation.DamageTeam.PlayerSource:
			layerMask = this.m_damageLayersPlayerSource;
			break;
		case DamageInformation.DamageTeam.EnemySource:
			layerMask = this.m_damageLayersEnemySource;
			break;
		}

		this.m_hitBuffer++;
		if (this.m_hitBuffer == 10)
		{
			this.m_hitBuffer = 0;
		}

		int hitCount = Physics.SphereCastNonAlloc(origin, 0.5f, direction.normalized, this.m_results[this.m_hitBuffer], maxDistance, layerMask);
		if (hitCount > 0)
		{
			float closestDistance = float.MaxValue;
			DamageableCollider result = null;
			Collider colliderOutput = null;
			Vector3 closestPoint = Vector3.zero;
			bool found = false;
			// Hits from the NonAlloc casts come in no set order, so every hit is compared against
			// the running closest distance.
			for (int i = 0; i < hitCount; i++)
			{
				DamageableCollider receiver = this.m_results[this.m_hitBuffer][i].collider.GetComponent<DamageableCollider>();
				if (receiver.UnsafeExistsCheck() && receiver.AcceptDamage() && receiver.IsExternalCollider() && receiver.CanStick() && this.m_results[this.m_hitBuffer][i].distance < closestDistance)
				{
					closestPoint = this.m_results[this.m_hitBuffer][i].point;
					result = receiver;
					colliderOutput = this.m_results[this.m_hitBuffer][i].collider;
					closestDistance = this.m_results[this.m_hitBuffer][i].distance;
					found = true;
				}
			}

			if (found)
			{
				hitPoint = closestPoint;
				collider = colliderOutput;
				return result;
			}
		}

		hitPoint = Vector3.zero;
		collider = null;
		return null;
	}

	/// <summary>
	/// Ray version that applies damage: the nearest external, stick-capable receiver gets
	/// DoDirectDamage with the hit point, normal and texture coordinate, and the point comes back
	/// through hitPoint. Returns false with a zero point when nothing qualifies.
	/// </summary>
	public bool DoRaycastDamageExternalStickOnly(Vector3 origin, Vector3 direction, float maxDistance, DamageInformation di, out Vector3 hitPoint)
	{
		hitPoint = Vector3.zero;
		bool result = false;

		LayerMask layerMask;
		switch (di.GetDamageTeam())
		{
		case DamageInformation.DamageTeam.All:
		default:
			layerMask = this.m_damageLayersAll;
			break;
		case DamageInformation.DamageTeam.PlayerSource:
			layerMask = this.m_damageLayersPlayerSource;
			break;
		case DamageInformation.DamageTeam.EnemySource:
			layerMask = this.m_damageLayersEnemySource;
			break;
		}

		this.m_bufferInUse = true;
		this.m_hitBuffer++;
		if (this.m_hitBuffer == 10)
		{
			this.m_hitBuffer = 0;
		}

		int hitCount = Physics.RaycastNonAlloc(origin, direction, this.m_results[this.m_hitBuffer], maxDistance, layerMask);
		if (hitCount > 0)
		{
			float closestDistance = float.MaxValue;
			DamageableCollider damageableCollider = null;
			Vector3 closestPoint = Vector3.zero;
			Vector3 closestNormal = Vector3.zero;
			Vector2 closestUV = Vector2.zero;
			for (int i = 0; i < hitCount; i++)
			{
				DamageableCollider receiver = this.m_results[this.m_hitBuffer][i].collider.GetComponent<DamageableCollider>();
				if (receiver.UnsafeExistsCheck() && receiver.AcceptDamage() && receiver.IsExternalCollider() && receiver.CanStick() && this.m_results[this.m_hitBuffer][i].distance < closestDistance)
				{
					closestPoint = this.m_results[this.m_hitBuffer][i].point;
					damageableCollider = receiver;
					closestNormal = this.m_results[this.m_hitBuffer][i].normal;
					closestUV = this.m_results[this.m_hitBuffer][i].textureCoord;
					closestDistance = this.m_results[this.m_hitBuffer][i].distance;
				}
			}

			if (damageableCollider != null)
			{
				result = true;
				DamageableCollider.DamageHitInfo dhi = new DamageableCollider.DamageHitInfo
				{
					m_sourcePosition = closestPoint
				};

				hitPoint = closestPoint;
				// The texture coordinate goes along so the hull section can mark its shared damage
				// mask at the hit.
				dhi.m_hasUVs = true;
				dhi.m_surfaceNormal = closestNormal;
				dhi.m_uv = closestUV;
				damageableCollider.DoDirectDamage(ref dhi, di);
			}
		}
		this.m_bufferInUse = false;
		return result;
	}

	/// <summary>
	/// Damages the nearest accepting receiver among hits collected elsewhere, without the external
	/// or stick checks; the scan stops at the first entry whose collider fails the existence check.
	/// </summary>
	public bool DoRaycastDamageExternalFromList(RaycastHit[] hits, int startIndex, int max, DamageInformation di, out Vector3 hitPoint)
	{
		hitPoint = Vector3.zero;
		bool result = false;

		float closestDistance = float.MaxValue;
		DamageableCollider damageableCollider = null;
		bool found = false;
		Vector3 closestPoint = Vector3.zero;
		Vector3 closestNormal = Vector3.zero;
		Vector2 closestUV = Vector2.zero;
		for (int i = 0; i < max; i++)
		{
			int index = startIndex + i;
			if (!hits[index].collider.UnsafeExistsCheck())
			{
				break;
			}
			DamageableCollider receiver = hits[index].collider.GetComponent<DamageableCollider>();
			if (receiver.UnsafeExistsCheck() && receiver.AcceptDamage() && hits[index].distance < closestDistance)
			{
				found = true;
				closestPoint = hits[index].point;
				damageableCollider = receiver;
				closestNormal = hits[index].normal;
				closestUV = hits[index].textureCoord;
				closestDistance = hits[index].distance;
			}
		}

		if (found)
		{
			result = true;
			DamageableCollider.DamageHitInfo dhi = new DamageableCollider.DamageHitInfo
			{
				m_sourcePosition = closestPoint
			};

			hitPoint = closestPoint;
			dhi.m_hasUVs = true;
			dhi.m_surfaceNormal = closestNormal;
			dhi.m_uv = closestUV;
			damageableCollider.DoDirectDamage(ref dhi, di);
		}
		return result;
	}

	/// <summary>
	/// Like the stick-only ray, but any receiver that accepts damage qualifies, external or not.
	/// </summary>
	public bool DoRaycastDamageExternal(Vector3 origin, Vector3 direction, float maxDistance, DamageInformation di, out Vector3 hitPoint)
	{
		hitPoint = Vector3.zero;
		bool result = false;

		LayerMask layerMask;
		switch (di.GetDamageTeam())
		{
		case DamageInformation.DamageTeam.All:
		default:
			layerMask = this.m_damageLayersAll;
			break;
		case DamageInformation.DamageTeam.PlayerSource:
			layerMask = this.m_damageLayersPlayerSource;
			break;
		case DamageInformation.DamageTeam.EnemySource:
			layerMask = this.m_damageLayersEnemySource;
			break;
		}

		this.m_hitBuffer++;
		if (this.m_hitBuffer == 10)
		{
			this.m_hitBuffer = 0;
		}

		int hitCount = Physics.RaycastNonAlloc(origin, direction, this.m_results[this.m_hitBuffer], maxDistance, layerMask);
		if (hitCount > 0)
		{
			float closestDistance = float.MaxValue;
			DamageableCollider damageableCollider = null;
			Vector3 closestPoint = Vector3.zero;
			Vector3 closestNormal = Vector3.zero;
			Vector2 closestUV = Vector2.zero;
			for (int i = 0; i < hitCount; i++)
			{
				DamageableCollider receiver = this.m_results[this.m_hitBuffer][i].collider.GetComponent<DamageableCollider>();
				if (receiver != null && receiver.AcceptDamage() && this.m_results[this.m_hitBuffer][i].distance < closestDistance)
				{
					closestPoint = this.m_results[this.m_hitBuffer][i].point;
					damageableCollider = receiver;
					closestNormal = this.m_results[this.m_hitBuffer][i].normal;
					closestUV = this.m_results[this.m_hitBuffer][i].textureCoord;
					closestDistance = this.m_results[this.m_hitBuffer][i].distance;
				}
			}

			if (damageableCollider != null)
			{
				result = true;
				DamageableCollider.DamageHitInfo dhi = new DamageableCollider.DamageHitInfo
				{
					m_sourcePosition = closestPoint
				};

				hitPoint = closestPoint;
				dhi.m_hasUVs = true;
				dhi.m_surfaceNormal = closestNormal;
				dhi.m_uv = closestUV;
				damageableCollider.DoDirectDamage(ref dhi, di);
			}
		}
		this.m_bufferInUse = false;
		return result;
	}

	/// <summary>
	/// Falloff weight from 0 at the centre to 1 at the range edge, raised to the tenth power so
	/// damage stays near maximum over most of the radius. For range 10: distance 5 gives 0.5^10,
	/// about 0.001; distance 9 gives about 0.35; distance 10 or more gives 1.
	/// </summary>
	public float GetSplashRangeDamageMultiplier(float distance, float range)
	{
		return Mathf.Pow(Mathf.Clamp01(distance / range), 10f);
	}

	/// <summary>
	/// Splash from startPoint over all damage layers. The overlap radius is lerped from splash
	/// range times ratio toward the full range by m_damageSizeReductionRatio: range 10, ratio 0.5
	/// and weight 0.8 give 5 + 0.8 * 5 = 9. Each accepting receiver other than toIgnore is measured
	/// from the closest point on its bounds, and if inside the splash range it gets
	/// DoPassThroughDamage of max lerped toward min damage by the falloff weight, times ratio.
	/// </summary>
	public void DoSphereDamageSecondary(Vector3 startPoint, DamageInformation di, float ratio, DamageableCollider toIgnore)
	{
		float radius = Mathf.Lerp(di.GetSplashRange() * ratio, di.GetSplashRange(), this.m_damageSizeReductionRatio);
		int hitCount = Physics.OverlapSphereNonAlloc(startPoint, radius, this.m_resultsSphere, this.m_damageLayersAll);
		for (int i = 0; i < hitCount; i++)
		{
			DamageableCollider receiver = this.m_resultsSphere[i].GetComponent<DamageableCollider>();
			if (receiver != null && receiver.AcceptDamage() && receiver != toIgnore)
			{
				Vector3 closestPoint = this.m_resultsSphere[i].ClosestPointOnBounds(startPoint);
				float distance = (closestPoint - startPoint).magnitude;
				if (distance < di.GetSplashRange())
				{
					float damage = Mathf.Lerp(di.GetMaxDamage(), di.GetMinDamage(), this.GetSplashRangeDamageMultiplier(distance, di.GetSplashRange()));
					receiver.DoPassThroughDamage(damage * ratio, di);
				}
			}
		}
	}

	/// <summary>
	/// Same as above with a caller-chosen layer mask, but distance is measured to the receiver's
	/// transform position, and with loose distance set the range check is skipped; a receiver
	/// beyond the range then gets the minimum damage, since the falloff weight clamps to 1.
	/// </summary>
	public void DoSphereDamageSecondary(Vector3 startPoint, DamageInformation di, float ratio, DamageableCollider toIgnore, LayerMask useLayerMask)
	{
		float radius = Mathf.Lerp(di.GetSplashRange() * ratio, di.GetSplashRange(), this.m_damageSizeReductionRatio);
		int hitCount = Physics.OverlapSphereNonAlloc(startPoint, radius, this.m_resultsSphere, useLayerMask);
		for (int i = 0; i < hitCount; i++)
		{
			DamageableCollider receiver = this.m_resultsSphere[i].GetComponent<DamageableCollider>();
			if (receiver != null && receiver.AcceptDamage() && receiver != toIgnore)
			{
				float distance = (receiver.transform.position - startPoint).magnitude;
				if (distance < di.GetSplashRange() || di.UseLooseDistance())
				{
					float damage = Mathf.Lerp(di.GetMaxDamage(), di.GetMinDamage(), this.GetSplashRangeDamageMultiplier(distance, di.GetSplashRange()));
					receiver.DoPassThroughDamage(damage * ratio, di);
				}
			}
		}
	}
}
