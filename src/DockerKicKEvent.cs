/*
 * Animation event handler that kicks the player ship along this transform's forward axis and
 * starts a rumble that removes itself.
 */
using UnityEngine;

public class DockerKicKEvent : MonoBehaviour
{
	void OnAnimationKick ()
	{
		JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner ().GetShipSystems ().GetMotionController ().Kick (transform.forward * 8f, transform.position);
		JalreFen.Singleton<RumbleMixer>.Instance.RegisterAutoRemove (transform, 100f, 10f, 3f, 1f);
	}
}
