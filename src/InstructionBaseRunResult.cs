/// <summary>
/// Run outcome; IsStillRunning is zero, so the default value means still running.
/// </summary>
public enum InstructionBaseRunResult
{
  IsStillRunning,
  IsFinished,
}
