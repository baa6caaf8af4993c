using UnityEngine;

/// <summary>
/// Extension methods on Color.
/// </summary>
public static class ColorExtensions
{
	/// <summary>
	/// Exact component comparison, without the tolerance of Color's == operator.
	/// </summary>
	public static bool FastEquals(this Color a, Color b)
	{
		return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
	}
}
