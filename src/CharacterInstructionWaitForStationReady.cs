using System;
using JalreFen;
using UnityEngine;

/// <summary>
/// Holds the instruction runner until the station says it is ready for exit. It cannot be
/// cancelled.
/// </summary>
public class CharacterInstructionWaitForStationReady : CharacterInstructionBase
{
	// Token: 0x060016F4 RID: 5876 RVA: 0x0000BFE6 File Offset: 0x0000A1E6
	public CharacterInstructionWaitForStationReady(CharacterAvatar ca, Station s, Action onStart) : base(ca)
	{
		this.m_onStart = onStart;
		this.m_station = s;
	}

	// Token: 0x060016F6 RID: 5878 RVA: 0x0000B36B File Offset: 0x0000956B
	public override bool CanCancel()
	{
		return false;
	}

	// Token: 0x060016F8 RID: 5880 RVA: 0x0000BFFE File Offset: 0x0000A1FE
	public override void DoBegin()
	{
		// The optional callback fires once when the wait begins. A null callback is allowed.
		if (this.m_onStart != null)
		{
			this.m_onStart();
		}
	}

	// Token: 0x060016F9 RID: 5881 RVA: 0x00002B67 File Offset: 0x00000D67
	private void EnterAnimReceive(AnimatorStateInfo asi)
	{
	}

	// Token: 0x060016FA RID: 5882 RVA: 0x00002B67 File Offset: 0x00000D67
	private void ExitAnimReceive(AnimatorStateInfo asi)
	{
	}

	// Token: 0x060016FB RID: 5883 RVA: 0x00002B67 File Offset: 0x00000D67
	public override void DoFinish()
	{
	}

	// Token: 0x060016FC RID: 5884 RVA: 0x0000C01B File Offset: 0x0000A21B
	public override InstructionBaseRunResult Run()
	{
		// There is no timeout, so this waits for as long as the station reports not ready.
		if (!this.m_station.IsStationReadyForExit())
		{
			return InstructionBaseRunResult.IsStillRunning;
		}
		return InstructionBaseRunResult.IsFinished;
	}

	// Token: 0x04001038 RID: 4152
	private Station m_station;

	// Token: 0x04001039 RID: 4153
	private Action m_onStart;
}
