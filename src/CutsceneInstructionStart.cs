/*
 * Opening cutscene step that, all in DoBegin, clears the UI screens and puts navigation at no
 * area. It also hides the ambient fighters, turns on the letterbox and stops the battle station
 * music, then finishes on its first Run.
 */
using WingroveAudio;

public class CutsceneInstructionStart : CutsceneInstructionBase
{
	public override void DoBegin()
	{
		JalreFen.Singleton<UIScreenManager>.Instance.ShowScreen("CutsceneScreen (Disable)");
		JalreFen.Singleton<UIScreenManager>.Instance.ShowNoScreen();
		JalreFen.Singleton<BattleStationNavigation>.Instance.SetAtNoArea();
		JalreFen.Singleton<BattleStationGameFlow>.Instance.HideAmbientFighters(true);
		JalreFen.Singleton<BattleStationGameFlow>.Instance.SetLetterBoxEnabled(true);
		WingroveRoot.Instance.PostEvent("BATTLESTATION_MUSIC_STOP");
	}

	public override void DoFinish()
	{
	}

	public override InstructionBaseRunResult Run()
	{
		return InstructionBaseRunResult.IsFinished;
	}
}
