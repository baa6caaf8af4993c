/*
 * Manages a group spot for idle crew. Start builds one SlotInformation per slot transform, and
 * crew reserve and release slots through BookSlot and ReturnSlot. They report actually
 * congregating separately through SetIsCongregating. Update runs the join and end timers while a
 * potential leaver holds a slot, and it picks a new talker every 4 to 9 seconds. Callers poll
 * CanJoinCongregate, ShouldEndCongregate and GetTalkingIndex.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// A group spot where idle crew book slots and take turns talking. The counters are reset whenever
/// no slot is booked by a potential leaver.
/// </summary>
public class BattleStationCongregationArea : MonoBehaviour
{
	[SerializeField]
	private int m_numberOfSlots;

	[SerializeField]
	private bool m_containsNPC;

	[SerializeField]
	private Transform[] m_slotPositions;

	[SerializeField]
	private SlotPositionAnimationStyle m_animationStyle;

	[SerializeField]
	private float m_attractSize;

	private List<SlotInformation> m_currentSlotStates = new List<SlotInformation>();

	private float m_totalCongregationTime;
	private float m_timeSinceLastJoined;

	/// <summary>
	/// Kept apart from bookings and changed only by SetIsCongregating, so each true call needs a
	/// matching false call to keep the count right.
	/// </summary>
	private int m_numActuallyCongregating;
	private int m_talkIndex;
	private float m_talkCountdown;
    
	private void Start()
	{
		int number = 0;
		foreach(var slot in m_slotPositions)
        {
			var si = new SlotInformation();
			si.m_transform = slot;
			si.m_index = number;
			m_currentSlotStates.Add(si);
			number += 1;
        }
	}

	public void SetIsCongregating(bool congregating)
	{
		if(congregating)
        {
			m_numActuallyCongregating += 1;
        }
        else
        {
			m_numActuallyCongregating -= 1;
        }
	}

    public int GetTalkingIndex()
	{
        // Wraps the stored pick into the current count, e.g. index 3, picked when four were
        // present, gives 1 once only two remain.
        return m_talkIndex % m_numActuallyCongregating;
	}

    public class SlotInformation
    {
		public bool m_isBooked;
		public bool m_isBookedByPotentialLeaver;
		public int m_index;

        public Transform m_transform;
		public SlotPositionAnimationStyle m_animation;
    }

	public SlotPositionAnimationStyle GetAnimationStyle()
    {
		return m_animationStyle;
    }

    public Transform[] GetAllNodes()
	{
		return m_slotPositions;
	}

    public bool HasSlotAvailable()
	{
		foreach(var si in m_currentSlotStates)
        {
			if(!si.m_isBooked)
            {
				return true;
            }
        }
		return false;
	}

    public float GetAttractRadius()
	{
		return m_attractSize;
	}

    public int GetNumberActive()
	{
		return m_numActuallyCongregating;
	}

    public SlotInformation BookSlot(bool canLeave)
	{
		foreach (var si in m_currentSlotStates)
		{
			if (!si.m_isBooked)
			{
				// The since-joined timer restarts on any booking, whether or not the booker may
				// leave.
				m_timeSinceLastJoined = 0.0f;
				si.m_isBooked = true;
				si.m_isBookedByPotentialLeaver = canLeave;
				return si;
			}
		}
		return null;
	}

    public enum SlotPositionAnimationStyle { Standing, Seated }

    public void ReturnSlot(SlotInformation si)
    {
		// The leaver flag stays set, but Update only counts it on booked slots and BookSlot
		// overwrites it on the next booking.
		si.m_isBooked = false;
    }

	private void Update()
	{
		m_totalCongregationTime += Time.deltaTime;
		m_timeSinceLastJoined += Time.deltaTime;

		m_talkCountdown -= Time.deltaTime;
		// While fewer than two members are present the countdown keeps falling, so a talker is
		// picked at once when a second member arrives.
		if(m_talkCountdown <= 0.0f && m_numActuallyCongregating >= 2)
        {
			m_talkIndex = UnityEngine.Random.Range(0, m_numActuallyCongregating);
			m_talkCountdown = UnityEngine.Random.Range(4f,9f);
        }

		bool haveLeaver = false;
		foreach (var si in m_currentSlotStates)
		{
			if (si.m_isBooked && si.m_isBookedByPotentialLeaver)
			{
				haveLeaver = true;
			}
		}

		// With no potential-leaver bookings, both timers are held at zero, so an empty area is always joinable.
		if(!haveLeaver)
        {
			m_totalCongregationTime = 0.0f;
			m_timeSinceLastJoined = 0.0f;
		}
	}

    public bool CanJoinCongregate()
	{
		return m_totalCongregationTime < 20f;
	}

    public bool ShouldEndCongregate()
    {
        // With a leaver booked at 0 s and the last join at 18 s, joining closes at 20 s, and the
        // end is signalled once past 28 s, when both limits are exceeded.
        if(m_timeSinceLastJoined > 10f && m_totalCongregationTime > 25f)
        {
            return true;
        }
        return false;
    }

}
