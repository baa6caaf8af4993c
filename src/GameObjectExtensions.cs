using System;
using UnityEngine;

/// <summary>
/// Extension methods on engine objects used throughout the game.
/// </summary>
public static class GameObjectExtensions
{
	/// <summary>
	/// Counts down on its own object and applies a delayed CustomActivate, then removes itself.
	/// </summary>
	private class DelayedActivation : MonoBehaviour
	{
		public GameObject m_target;
		public bool m_isActive;
		public float m_timeRemaining;

		private void Update()
		{
			m_timeRemaining -= Time.deltaTime;
			if (m_timeRemaining <= 0f)
			{
				if (m_target != null)
				{
					m_target.CustomActivate(m_isActive);
				}
				Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// Sets the state only when it differs, so an object already in the asked state is left alone.
	/// The matching callback runs after the change.
	/// </summary>
	public static void CustomActivate(this GameObject gameObject, bool isActive, Action onActivated = null, Action onDeactivated = null)
	{
		if (gameObject.activeSelf != isActive)
		{
			gameObject.SetActive(isActive);
		}
		if (isActive && onActivated != null)
		{
			onActivated();
		}
		else if (!isActive && onDeactivated != null)
		{
			onDeactivated();
		}
	}

	/// <summary>
	/// Applies the state after delay seconds. An object being shown is hidden until then.
	/// </summary>
	public static void CustomActivate(this GameObject gameObject, bool isActive, float delay)
	{
		if (delay <= 0f)
		{
			gameObject.CustomActivate(isActive);
			return;
		}
		if (isActive && gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
		DelayedActivation delayed = new GameObject("CustomActivateDelay").AddComponent<DelayedActivation>();
		delayed.m_target = gameObject;
		delayed.m_isActive = isActive;
		delayed.m_timeRemaining = delay;
	}

	/// <summary>
	/// Puts the object and every child, active or not, on the given layer.
	/// </summary>
	public static void SetLayerRecursively(this GameObject gameObject, int layer)
	{
		gameObject.transform.SetLayerRecursively(layer);
	}

	public static void SetLayerRecursively(this Transform transform, int layer)
	{
		transform.gameObject.layer = layer;
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).SetLayerRecursively(layer);
		}
	}
}
