/// <summary>
/// Contract through which an objective reports its state, display type, progress, timer, text,
/// health bar and linked area. It also answers return-to-base and optional-category questions.
/// Finally, it reports rescued crew, the champion and optional completion, with two of these
/// methods taking an isLandedAtBase flag.
/// </summary>
public interface MissionObjective
{
  ObjectiveManager.MissionObjectiveState GetCurrentObjectiveState();

  ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType();

  void RunUpdateCheck();

  int GetProgressMaxValue();

  AreaData GetAssociatedArea();

  int GetProgressValue();

  int GetTimer();

  ProcessedLanguageData.ProcessedString GetText();

  bool IsReturnToBaseObjective();

  bool IsCompletionRequired();

  float GetHealthBar();

  bool IsFollowUpReturnToBaseObjectiveMandatory();

  bool StopsReturnToBaseObjective();

  bool CategoriseAsOptional();

  CrewMemberData GetRescuedCrew(bool isLandedAtBase);

  PhasmidChampionData GetChampion();

  bool GetChampionWasDefeated();

  ObjectiveManager.OptionalObjectiveCompletion GetOptionalObjectiveCompletion(
    bool isLandedAtBase);
}
