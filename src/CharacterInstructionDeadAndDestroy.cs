/*
 * Runs a timed death for one avatar, driven only by the delta time that Run accumulates.
 */
using System;
using UnityEngine;

/// <summary>
/// Collapses or, with waitForEffect, spawns the explode effect after 0.5 seconds, then destroys the avatar
/// once destroyTime passes.
/// </summary>
public class CharacterInstructionDeadAndDestroy : CharacterInstructionBase
{
    private float m_timer;
    private float m_destroyTime;
    private bool m_hasDonePop = false;
    private bool m_shouldDoPop;
    private GameObject m_explodeFX;
    private int m_explodeFXOR;
    private GameObject m_explodeFXInstance;
    private bool m_hasExplodeFXInstance = false;

    public CharacterInstructionDeadAndDestroy(CharacterAvatar avatar, bool waitForEffect, float destroyTime, GameObject explodeFX = null, int explodeFXOR = 0) : base(avatar)
    {
        m_explodeFX = explodeFX;
        m_explodeFXOR = explodeFXOR;
        m_shouldDoPop = waitForEffect;
        m_destroyTime = destroyTime;
    }

    public override bool CanCancel()
    {
        return false;
    }

    public override void DoCancel()
    {
    }

    public override void DoBegin()
    {
    }

    public override void DoFinish()
    {
    }

    public override void OnRunnerDisabled()
    {
        // If the runner is disabled before destroyTime elapses, the avatar is destroyed at that
        // moment instead.
        UnityEngine.Object.Destroy(GetAvatar().gameObject);
    }

    public override InstructionBaseRunResult Run()
    {
        if (!m_shouldDoPop)
        {
            GetAvatar().GetAnimation().SetCollapsed();
        }

        m_timer += Time.deltaTime;

        // The effect is taken from the pool at most once, on the first Run after 0.5 seconds, and
        // parented under the current area's spawning hierarchy.
        if (m_timer > 0.5f && m_shouldDoPop && !m_hasDonePop)
        {
            m_hasDonePop = true;
            m_explodeFXInstance = JalreFen.Singleton<PoolManager>.Instance.GetFromPoolNoReparent(m_explodeFX, m_explodeFXOR);
            m_explodeFXInstance.transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(false);
            m_hasExplodeFXInstance = true;
        }

        // After spawning, the effect follows the avatar's position and rotation on every Run.
        if (m_hasExplodeFXInstance)
        {
            m_explodeFXInstance.transform.SetPositionAndRotation(GetAvatar().transform.position, GetAvatar().transform.rotation);
        }

        // Destroy is requested on every Run once the timer passes destroyTime, so a destroyTime of
        // 2 triggers on the first frame past 2 seconds; Run never reports finished.
        if (m_timer > m_destroyTime)
        {
            UnityEngine.Object.Destroy(GetAvatar().gameObject);
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
