/*
 * Marks a point that fighters can be spawned behind, and registers it with TargetManager while
 * enabled so spawners can pick it. GetSpawnPosition places fighters on the side of this object
 * facing away from the player ship. Both gizmo callbacks draw cyan wire spheres for the spread
 * radius and the minimum distance, then restore the previous gizmo colour.
 */
using UnityEngine;

public class FighterSpawnBehindObject : MonoBehaviour
{
    [SerializeField] private float m_radius = 60.0f;
    [SerializeField] private float m_minDist = 500.0f;

    private void OnEnable()
    {
        JalreFen.Singleton<TargetManager>.Instance.RegisterSpawnBehind(this);
    }

    private void OnDisable()
    {
        JalreFen.Singleton<TargetManager>.Instance.RemoveSpawnBehind(this);
    }

    private void OnDrawGizmos()
    {
        Color cachedCol = Gizmos.color;
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, m_radius);
        Gizmos.DrawWireSphere(transform.position, m_minDist);
        Gizmos.color = cachedCol;
    }

    private void OnDrawGizmosSelected()
    {
        Color cachedCol = Gizmos.color;
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, m_radius);
        Gizmos.DrawWireSphere(transform.position, m_minDist);
        Gizmos.color = cachedCol;
    }

    public float GetMinDist()
    {
        return m_minDist;
    }

    public Vector3 GetSpawnPosition(float t)
    {
        // Direction from this object toward the player ship; if the two positions match,
        // normalizing gives zero and every result collapses onto this object's position.
        Vector3 facingTarget = (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position - transform.position);
        Vector3 facingNormalTangent = facingTarget.normalized;
        Vector3 offsetPos = (transform.position - (facingNormalTangent * m_radius));

        // The double cross gives a direction perpendicular to the facing, in the plane of the
        // facing and world up; its length is the sine of the angle between them, so the spread
        // shrinks as the ship moves overhead.
        Vector3 normalizedCross = Vector3.Cross(Vector3.Cross(facingNormalTangent, Vector3.up), facingNormalTangent);

        // Maps t from 0..1 onto -1..1, so t=0, 0.5 and 1 land at -m_radius, 0 and +m_radius along
        // that axis from the point behind the object.
        float amt = -1.0f + (t * 2.0f);
        return offsetPos + (normalizedCross * m_radius * amt);
    }
}
