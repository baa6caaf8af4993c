/*
 * Base for crew instructions: it holds the avatar and supplies empty hooks, with defaults that
 * forbid cancelling and make Run finish on its first call.
 */
using UnityEngine;

public abstract class CharacterInstructionBase : InstructionBase 
{
    public virtual string GetDebugInfo()
    {
        return string.Empty;
    }

    private CharacterAvatar m_characterAvatar;

    public CharacterInstructionBase(CharacterAvatar avatar) : base()
    {
        m_characterAvatar = avatar;
    }

    public CharacterAvatar GetAvatar()
    {
        return m_characterAvatar;
    }

    public virtual bool CanCancel()
    {
        return false;
    }

    public virtual void DoCancel()
    {

    }

    public virtual void DoBegin()
    {

    }

    public virtual void DoFinish()
    {

    }

    /// <summary>
    /// Hooks called when the owning runner is enabled or disabled;
    /// CharacterInstructionDeadAndDestroy uses the disabled hook to destroy its avatar.
    /// </summary>
    public virtual void OnRunnerEnabled()
    {

    }

    public virtual void OnRunnerDisabled()
    {

    }

    public virtual InstructionBaseRunResult Run()
    {
        return InstructionBaseRunResult.IsFinished;
    }
}
