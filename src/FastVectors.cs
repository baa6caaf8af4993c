using UnityEngine;

/// <summary>
/// Component-wise Vector3 arithmetic without the operator overloads, for hot per-frame paths.
/// </summary>
public static class FastVectors
{
	public static Vector3 Add(Vector3 a, in Vector3 b)
	{
		return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	}

	public static void AddModify(ref Vector3 a, in Vector3 b)
	{
		a.x += b.x;
		a.y += b.y;
		a.z += b.z;
	}

	public static Vector3 Subtract(Vector3 a, in Vector3 b)
	{
		return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	}

	public static Vector3 Multiply(Vector3 a, float f)
	{
		return new Vector3(a.x * f, a.y * f, a.z * f);
	}

	public static void MultiplyModify(ref Vector3 a, float f)
	{
		a.x *= f;
		a.y *= f;
		a.z *= f;
	}

	public static Vector3 Divide(Vector3 a, float f)
	{
		return new Vector3(a.x / f, a.y / f, a.z / f);
	}

	public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
	}

	/// <summary>
	/// Compares squared lengths, so no square root is taken.
	/// </summary>
	public static bool IsLessThanLength(Vector3 a, float length)
	{
		return a.x * a.x + a.y * a.y + a.z * a.z < length * length;
	}

	/// <summary>
	/// A zero-length vector stays zero instead of dividing by zero.
	/// </summary>
	public static Vector3 SafeNormalized(Vector3 a)
	{
		float mag = Mathf.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z);
		if (mag > 1E-05f)
		{
			return new Vector3(a.x / mag, a.y / mag, a.z / mag);
		}
		return Vector3.zero;
	}

	/// <summary>
	/// The caller guarantees a non-zero vector; zero gives NaN components.
	/// </summary>
	public static Vector3 UnsafeNormalized(Vector3 a)
	{
		float inv = 1f / Mathf.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z);
		return new Vector3(a.x * inv, a.y * inv, a.z * inv);
	}
}
