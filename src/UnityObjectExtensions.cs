using UnityEngine;

/// <summary>
/// Extension methods on UnityEngine.Object.
/// </summary>
public static class UnityObjectExtensions
{
	/// <summary>
	/// Plain reference check, skipping the destroyed-object test of Object's == operator.
	/// </summary>
	public static bool UnsafeExistsCheck(this Object obj)
	{
		return !ReferenceEquals(obj, null);
	}
}
