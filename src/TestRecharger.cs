/*
 * Subscribes to a recharge button's click and runs a coroutine that reports progress rising from 0
 * over m_timeToRecharge seconds, then sets it to exactly 1.
 */
using System.Collections;
using UnityEngine;

public class TestRecharger : MonoBehaviour
{
    [SerializeField]
    private RechargeButton m_button;

    [SerializeField]
    private float m_timeToRecharge;

    private void Start()
    {
        m_button.OnClick += Clicked;
    }

    private void Clicked()
    {
        StartCoroutine(DoRecharge());
    }

    private IEnumerator DoRecharge()
    {
        // Each click starts another coroutine, so clicks during a recharge run alongside it; when
        // m_timeToRecharge is 0 the loop is skipped, no division happens, and progress jumps to 1.
        for(float time = 0; time < m_timeToRecharge; time += Time.deltaTime)
        {
            m_button.SetRechargeProgress(time / m_timeToRecharge);
            yield return null;
        }
        m_button.SetRechargeProgress(1f);
    }
}
