/*
 * Keeps one static list per update phase, shared by every caller. Register creates the runner when
 * none exists, including after it was destroyed, and each Deregister only removes from its own
 * list, doing nothing if the object is absent. The runner's callbacks tick each list in
 * registration order: FixedUpdate runs the early, plain and sync-only lists in that order, and
 * LateUpdate runs the late list before the late-late one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ticks registered objects from one behaviour instead of each having its own Update. The runner
/// object is made on the first registration and lives across scene loads.
/// </summary>
public class UpdateList : MonoBehaviour {
	public interface ManualUpdateable {
		void Tick();
	}

	private static UpdateList s_runner;
	private static readonly List<ManualUpdateable> s_update = new List<ManualUpdateable>();
	private static readonly List<ManualUpdateable> s_fixedEarlyUpdate = new List<ManualUpdateable>();
	private static readonly List<ManualUpdateable> s_fixedUpdate = new List<ManualUpdateable>();
	private static readonly List<ManualUpdateable> s_fixedUpdateSyncOnly = new List<ManualUpdateable>();
	private static readonly List<ManualUpdateable> s_lateUpdate = new List<ManualUpdateable>();
	private static readonly List<ManualUpdateable> s_lateLateUpdate = new List<ManualUpdateable>();

	public static void RegisterUpdate(ManualUpdateable m) { Register(s_update, m); }
	public static void DeregisterUpdate(ManualUpdateable m) { s_update.Remove(m); }
	public static void RegisterFixedEarlyUpdate(ManualUpdateable m) { Register(s_fixedEarlyUpdate, m); }
	public static void DeregisterFixedEarlyUpdate(ManualUpdateable m) { s_fixedEarlyUpdate.Remove(m); }
	public static void RegisterFixedUpdate(ManualUpdateable m) { Register(s_fixedUpdate, m); }
	public static void DeregisterFixedUpdate(ManualUpdateable m) { s_fixedUpdate.Remove(m); }
	public static void RegisterFixedUpdateSyncOnly(ManualUpdateable m) { Register(s_fixedUpdateSyncOnly, m); }
	public static void DeregisterFixedUpdateSyncOnly(ManualUpdateable m) { s_fixedUpdateSyncOnly.Remove(m); }
	public static void RegisterLateUpdate(ManualUpdateable m) { Register(s_lateUpdate, m); }
	public static void DeregisterLateUpdate(ManualUpdateable m) { s_lateUpdate.Remove(m); }
	public static void RegisterLateLateUpdate(ManualUpdateable m) { Register(s_lateLateUpdate, m); }
	public static void DeregisterLateLateUpdate(ManualUpdateable m) { s_lateLateUpdate.Remove(m); }

	/// <summary>
	/// Contains keeps an object at most once per list, so registering twice does not double its
	/// ticks. One object may still sit on several lists.
	/// </summary>
	private static void Register(List<ManualUpdateable> list, ManualUpdateable m) {
		if (s_runner == null) {
			GameObject go = new GameObject("UpdateList");
			DontDestroyOnLoad(go);
			s_runner = go.AddComponent<UpdateList>();
		}
		if (!list.Contains(m)) {
			list.Add(m);
		}
	}

	private static void TickAll(List<ManualUpdateable> list) {
		// A copy, as ticks may register or deregister; objects destroyed without deregistering are dropped.
		foreach (ManualUpdateable m in list.ToArray()) {
			Object asObject = m as Object;
			// Only a destroyed Unity object matches here: the reference is set but Unity's ==
			// reports null. A plain C# object casts to a null Object, so it is never dropped this
			// way.
			if (!ReferenceEquals(asObject, null) && asObject == null) {
				list.Remove(m);
				continue;
			}
			// This skips an entry that an earlier tick in the same pass deregistered.
			if (list.Contains(m)) {
				m.Tick();
			}
		}
	}

	void Update() {
		TickAll(s_update);
	}

	void FixedUpdate() {
		TickAll(s_fixedEarlyUpdate);
		TickAll(s_fixedUpdate);
		TickAll(s_fixedUpdateSyncOnly);
	}

	void LateUpdate() {
		TickAll(s_lateUpdate);
		TickAll(s_lateLateUpdate);
	}
}
