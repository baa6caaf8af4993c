/*
 * Plays one animation-driven step that cannot be cancelled, ending when the animator exits the
 * state named by stateToExit. DoBegin subscribes to the animator's enter and exit events, and
 * DoFinish removes the same handlers, so the runner must pair the two calls. While waiting, Run
 * calls the per-frame update, optionally moves the avatar from its starting pose toward a node,
 * and lerps its scale toward the target.
 */
using System;
using UnityEngine;

public class CharacterInstructionAnimationNonInterruptable : CharacterInstructionBase
{
    private Action m_onComplete;
    private Action m_onStart;
    private Action<CharacterAvatar> m_doUpdate;
    private Action<CharacterAvatar> m_onStateBegin;
    private string m_stateToExit;
    private bool m_isDone = false;

    private Transform m_nodeToLerpTo;
    private float m_lerpTime;
    /// <summary>
    /// Start position, rotation and scale are captured in the constructor, not in DoBegin, so lerps
    /// start from where the avatar stood when the instruction was built.
    /// </summary>
    private Vector3 m_startPosition;
    private Quaternion m_startRotation;
    /// <summary>
    /// m_flipRotation is set from the constructor argument.
    /// </summary>
    private bool m_flipRotation;

    private float m_lerpCounter = 0f;

    private float m_targetScale;
    private Vector3 m_startScale;
    private float m_scaleLerpTime;

    public CharacterInstructionAnimationNonInterruptable(CharacterAvatar ca, Action onAnimComplete, Action<CharacterAvatar> doUpdate, Action onAnimationStart, Action<CharacterAvatar> onStateBegin, string stateToExit, Transform nodeToLockTo = null, float lerpTime = 0f, bool flipRotation = false, float targetScale = 1f, float scaleLerpTime = 1f) : base(ca)
    {
        m_nodeToLerpTo = nodeToLockTo;
        m_lerpTime = lerpTime;
        m_flipRotation = flipRotation;
        m_scaleLerpTime = scaleLerpTime;
        m_startPosition = ca.transform.localPosition;
        m_startRotation = ca.transform.rotation;
        m_doUpdate = doUpdate;
        m_onStart = onAnimationStart;
        m_onStateBegin = onStateBegin;
        m_onComplete = onAnimComplete;
        m_stateToExit = stateToExit;
        m_startScale = ca.transform.localScale;
        m_targetScale = targetScale;
    }

    public override bool CanCancel()
    {
        return false;
    }

    public override void DoBegin()
    {
        GetAvatar().GetAnimation().OnExitState += ExitAnimReceive;
        GetAvatar().GetAnimation().OnEnterState += EnterAnimReceive;

        if (m_onStateBegin != null)
        {
            m_onStateBegin(GetAvatar());
        }
    }

    private void EnterAnimReceive(AnimatorStateInfo asi)
    {
        // Fires onAnimationStart when the named state is entered; other states are ignored.
        if (asi.IsName(m_stateToExit))
        {
            if (m_onStart != null)
            {
                m_onStart();
            }   
        }
    }

    private void ExitAnimReceive(AnimatorStateInfo asi)
    {
        // The completion callback runs before m_isDone is set; the next Run call then reports
        // finished.
        if (asi.IsName(m_stateToExit))
        {
            if (m_onComplete != null)
            {
                m_onComplete();
            }
            m_isDone = true;
        }
    }

    public override void DoFinish()
    {
        GetAvatar().GetAnimation().OnExitState -= ExitAnimReceive;
        GetAvatar().GetAnimation().OnEnterState -= EnterAnimReceive;
    }

    public override string GetDebugInfo()
    {
        return m_stateToExit + " " + m_nodeToLerpTo;
    }

    public override InstructionBaseRunResult Run()
    {
        // The update callback runs on every Run, including the one that reports finished.
        if (m_doUpdate != null)
        {
            m_doUpdate(GetAvatar());
        }

        if (m_isDone)
        {
            return InstructionBaseRunResult.IsFinished;
        }
        else
        {
            m_lerpCounter += Time.deltaTime;

            if (m_nodeToLerpTo != null)
            {
                // A zero lerp time snaps straight to the node; otherwise progress is clamped to
                // 0..1, so 0.1 seconds into a 0.25 second lerp gives 0.4.
                float lerpCamVal = m_lerpTime == 0f ? 1f : Mathf.Clamp01(m_lerpCounter / m_lerpTime);

                // startPos holds the node's nav mesh point, which is the lerp's end; endPos is the
                // blended position for this frame.
                Vector3 startPos = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(m_nodeToLerpTo.position);
                Vector3 endPos = Vector3.Lerp(m_startPosition, startPos, lerpCamVal);
                Quaternion rot = Quaternion.Lerp(m_startRotation, m_nodeToLerpTo.rotation, lerpCamVal);

                GetAvatar().GetMovementController().WarpToPosition(endPos, rot, m_flipRotation, m_nodeToLerpTo.up);
            }

            // Scale uses its own duration, 1 second by default; with a start scale of 1 and a
            // target of 0.8, the scale is 0.9 after 0.5 seconds.
            float lerpScaleVal = m_scaleLerpTime == 0f ? 1f : Mathf.Clamp01(m_lerpCounter / m_scaleLerpTime);
            GetAvatar().transform.localScale = Vector3.Lerp(m_startScale, Vector3.one * m_targetScale, lerpScaleVal);

            return InstructionBaseRunResult.IsStillRunning;
        }
    }
}
