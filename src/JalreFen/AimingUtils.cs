using System;
using UnityEngine;

namespace JalreFen {
	/// <summary>
	/// Angle wrapping, lead targeting, and fixed-step integration helpers.
	/// </summary>
	public static class AimingUtils
	{
		private const float c_fixedStep = 1f / 60f;

		/// <summary>
		/// Wraps an angle in degrees into -180..180, e.g. 270 gives -90.
		/// </summary>
		public static float GetWrappedAngle(float angle)
		{
			angle = Mathf.Repeat(angle + 180f, 360f) - 180f;
			return angle;
		}

		public static Vector3 GetWrapped(Vector3 eulerAngles)
		{
			return new Vector3(GetWrappedAngle(eulerAngles.x), GetWrappedAngle(eulerAngles.y), GetWrappedAngle(eulerAngles.z));
		}

		/// <summary>
		/// Where to aim from 'from' so a projectile at weaponSpeed meets a target at 'target' moving
		/// with relativeVelocity. With aimAheadFrame the target is also moved on by one frame. If no
		/// intercept exists the target position itself is returned.
		/// </summary>
		public static Vector3 GetAimAheadTarget(Vector3 from, Vector3 target, Vector3 relativeVelocity, float weaponSpeed, bool aimAheadFrame = false)
		{
			if (aimAheadFrame)
			{
				target += relativeVelocity * Time.deltaTime;
			}

			Vector3 offset = target - from;
			// Solve |offset + v t| = speed t for the smallest positive t.
			float a = Vector3.Dot(relativeVelocity, relativeVelocity) - weaponSpeed * weaponSpeed;
			float b = 2f * Vector3.Dot(offset, relativeVelocity);
			float c = Vector3.Dot(offset, offset);

			float t;
			if (Mathf.Abs(a) < 0.0001f)
			{
				if (Mathf.Abs(b) < 0.0001f)
				{
					return target;
				}
				t = -c / b;
			}
			else
			{
				float discriminant = b * b - 4f * a * c;
				if (discriminant < 0f)
				{
					return target;
				}
				float root = Mathf.Sqrt(discriminant);
				float t1 = (-b - root) / (2f * a);
				float t2 = (-b + root) / (2f * a);
				if (t1 > 0f && t2 > 0f)
				{
					t = Mathf.Min(t1, t2);
				}
				else
				{
					t = Mathf.Max(t1, t2);
				}
			}

			if (t <= 0f)
			{
				return target;
			}
			return target + relativeVelocity * t;
		}

		/// <summary>
		/// Runs step over deltaTime in steps of at most 1/60 s, the last one taking the remainder, so
		/// frame-rate dependent decay behaves the same at any frame rate.
		/// </summary>
		public static void Do60FPS(Action<float> step, float deltaTime)
		{
			float remaining = deltaTime;
			while (remaining > 0f)
			{
				float dt = Mathf.Min(remaining, c_fixedStep);
				step(dt);
				remaining -= dt;
			}
		}
	}
}
