/*
 * Applies a hazard to every crew member each frame. Crew on an external ladder can be detached,
 * and crew off the ship are added to a list of lost objects; escape pods in the current area are
 * marked unretrievable and tracked by their pod transform. When pulling is enabled, each lost
 * object accelerates along one direction, and its character is incapacitated three seconds after
 * being added. Entries stay in the list for the component's lifetime.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using JalreFen;
using UnityEngine;

public class HazardousArea : MonoBehaviour
{
	[SerializeField]
	private bool m_detachCrewmembersFromEngines;

	[SerializeField]
	private bool m_pullTowardEnvironmentObject;

	[SerializeField]
	private float m_pullAcceleration;

	private List<LostObject> m_lostObjects = new List<LostObject>();

	private void Update()
	{
		foreach (CharacterAvatar characterAvatar in Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
		{
			if (m_detachCrewmembersFromEngines && characterAvatar.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.ExternalLaddering)
			{
				// Detaching also makes the character ungrabbable by the tractor beam and queues a
				// jettison yelp.
				characterAvatar.GetMovementController().DetachIfOutside(true);
				characterAvatar.GetTractorBeamGrabbable().SetGrabbable(false, true);
				m_lostObjects.Add(new LostObject(characterAvatar, characterAvatar.transform));
				Singleton<SpeechPrioritiser>.Instance.RequestNewSpeechYelp(StaticSpeechSets.CrewJettisonedNoSuit, characterAvatar);
			}
			if (!characterAvatar.GetMovementController().IsOnBoardShip())
			{
				if (characterAvatar.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.EscapePod)
				{
					EscapePodStation escapePodStation = (EscapePodStation)characterAvatar.GetInMissionController().GetCurrentStation();
					if (escapePodStation.GetCurrentArea() == Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() && !escapePodStation.IsUnretrievable())
					{
						// Marking the pod unretrievable before adding it means each pod is added
						// at most once, because this check fails on later frames.
						escapePodStation.SetUnretrievable();
						m_lostObjects.Add(new LostObject(characterAvatar, escapePodStation.GetEscapePodTransform()));
					}
				}
				else
				{
					// A linear search keeps this branch from adding the same character twice.
					bool alreadyLost = false;
					foreach (LostObject lostObject in m_lostObjects)
					{
						alreadyLost |= (lostObject.m_character == characterAvatar);
					}
					if (!alreadyLost)
					{
						m_lostObjects.Add(new LostObject(characterAvatar, characterAvatar.transform));
						Singleton<SpeechPrioritiser>.Instance.RequestNewSpeechYelp(StaticSpeechSets.CrewJettisonedNoSuit, characterAvatar);
					}
				}
			}
		}
		if (m_pullTowardEnvironmentObject)
		{
			foreach (LostObject lostObject in m_lostObjects)
			{
				lostObject.m_currentSpeed += m_pullAcceleration * Time.deltaTime;
				// The direction is the environmental object's normalized world position, meaning
				// the direction from the world origin toward it, not from the lost object.
				Vector3 pullDirection = Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetMainEnvironmentalObject().transform.position.normalized;
				lostObject.m_moveTransform.position += lostObject.m_currentSpeed * pullDirection * Time.deltaTime;
				float newTimeSinceDetached = lostObject.m_timeSinceDetached + Time.deltaTime;
				// This fires only on the frame the timer crosses 3 seconds. Example: at 2.99 with
				// a step of 0.02 the new value 3.01 triggers it, and on later frames the old value
				// is already 3 or more.
				if (newTimeSinceDetached >= 3f && lostObject.m_timeSinceDetached < 3f)
				{
					lostObject.m_character.GetHealthState().InstantIncapacitate(true);
				}
				lostObject.m_timeSinceDetached = newTimeSinceDetached;
			}
		}
	}

	/// <summary>
	/// Record for one lost character: the transform the pull moves (the character or its pod), its
	/// current pull speed, and the time since it was added.
	/// </summary>
	private class LostObject
	{
		public LostObject(CharacterAvatar character, Transform moveTransform)
		{
			m_character = character;
			m_moveTransform = moveTransform;
			m_currentSpeed = 0f;
			m_timeSinceDetached = 0f;
		}

		public Transform m_moveTransform;

		public float m_currentSpeed;

		public float m_timeSinceDetached;

		public CharacterAvatar m_character;
	}
}
