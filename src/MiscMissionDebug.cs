using JalreFen;
using UnityEngine;
using Rewired;
using WingroveAudio;
using IZen.Core.Tweening;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// Exists only as a singleton.
/// </summary>
public class MiscMissionDebug : JalreFen.Singleton<MiscMissionDebug>
{

}
