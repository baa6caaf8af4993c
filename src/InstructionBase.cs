/// <summary>
/// Contract for runnable instructions with begin, finish, cancel and runner-enable hooks.
/// </summary>
public interface InstructionBase
{
  bool CanCancel();

  void DoCancel();

  void DoBegin();

  void DoFinish();

  InstructionBaseRunResult Run();

  void OnRunnerDisabled();

  void OnRunnerEnabled();

  string GetDebugInfo();
}
