/*
 * Returns its GameObject to the PoolManager singleton once m_time seconds have passed since it was
 * last enabled, counting down in Tick calls driven by UpdateList.
 */
using UnityEngine;

public class ReturnToPoolAfterTime : MonoBehaviour, UpdateList.ManualUpdateable
{
    [SerializeField]
    private float m_time;

    private float m_timer;

    void OnEnable()
    {
        m_timer = m_time;
        UpdateList.RegisterUpdate(this);
    }

    void OnDisable()
    {
        UpdateList.DeregisterUpdate(this);
    }

    public void Tick()
    {
        m_timer -= Time.deltaTime;
        if(m_timer <= 0)
        {
            JalreFen.Singleton<PoolManager>.Instance.ReturnToPool(gameObject);
        }
    }
}
