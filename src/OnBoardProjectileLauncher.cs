/*
 * Fires one pooled projectile of m_projectileType from m_fireOriginTransform for the given team
 * and shooter. The projectile is parented under the ship's loose-items transform and placed at the
 * fire origin. It is then set up with the origin's forward converted into nav-mesh local space,
 * and a fire sound is posted on m_voice.
 */
using UnityEngine;

public class OnBoardProjectileLauncher : MonoBehaviour
{
    [SerializeField] private OnBoardProjectileType m_projectileType;

    [SerializeField] private Transform m_fireOriginTransform;

    [SerializeField] private WingroveAudio.WingroveAudioVoice m_voice;

    private float m_fireDelay;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void Fire(OnBoardTarget.TargetTeam forTeam, CharacterAvatar fromCharacter)
    {
        int instanceId;

        GameObject prefab = m_projectileType.GetPrefab(out instanceId);

        GameObject instance = JalreFen.Singleton<PoolManager>.Instance.GetFromPoolNoReparent(prefab, instanceId);

        instance.transform.parent = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetLooseItemsTransform();

        // The position is set here because SetUp sets only rotation and flight data.
        instance.transform.position = m_fireOriginTransform.position;

        // The pooled prefab must carry an OnBoardProjectile component for this call.
        instance.GetComponent<OnBoardProjectile>().SetUp(
            forTeam, m_projectileType, JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldDirectionToNavMeshLocalDirection(m_fireOriginTransform.forward), fromCharacter);

        WingroveAudio.WingroveRoot.Instance.PostEventGO("ONBOARD_PHASERIFLE_SMALL01",  m_voice.GetAudioVoiceTarget());
    }
}
