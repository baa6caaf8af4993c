/*
 * Keeps a turret in the target list while enabled; once its hull health reaches zero, it plays a
 * medium explosion and destroys the turret object.
 */
using UnityEngine;

public class MothershipTurretDestroyable : MonoBehaviour
{
	[SerializeField] private DamageableFighterShipHull m_hull;
	[SerializeField] private TargetIdentifier m_targetIdentifier;

	void Update ()
	{
		if (m_hull.GetHealthNormalised () <= 0f)
		{
			JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxExplosion (CommonObjectPoolReferences.ExplosionType.Medium, transform.position, 1f);
			// Destroying the object disables it, which removes the target through OnDisable.
			Destroy (this.gameObject);
		}
	}

	private void OnEnable ()
	{
		JalreFen.Singleton<TargetManager>.Instance.RegisterTarget (m_targetIdentifier);
	}

	private void OnDisable ()
	{
		JalreFen.Singleton<TargetManager>.Instance.RemoveTarget (m_targetIdentifier);
	}
}
