/*
 * Exposes three static read-only flags (crew invincible, shields invincible and enemy spawns off)
 * that start false; no code in this class sets them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GodModeDebugMenu : MonoBehaviour
{
	/// <summary>
	/// Static fields are shared by all instances and keep their value across scene loads.
	/// </summary>
	private static bool s_crewInvincible = false;
	public static bool CrewInvincible { get { return s_crewInvincible; } }
	private static bool s_shieldsInvincible = false;
	public static bool ShieldsInvincible { get { return s_shieldsInvincible; } }
	private static bool s_enamySpawnsOff = false;
	public static bool EnemySpawnsOff { get { return s_enamySpawnsOff; } }
}
