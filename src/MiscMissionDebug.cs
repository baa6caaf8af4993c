/*
 * Declares a singleton class with no members of its own.
 */
using JalreFen;
using UnityEngine;
using Rewired;
using WingroveAudio;
using UnityEngine.Rendering.PostProcessing;

public class MiscMissionDebug : JalreFen.Singleton<MiscMissionDebug>
{

}
