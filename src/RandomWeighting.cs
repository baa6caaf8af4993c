using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks one entry from a set, each entry as likely as its weight. An empty set, or one whose
/// weights add up to nothing, gives the default value.
/// </summary>
public static class RandomWeighting {
	public interface IRandomWeighting {
		float GetRandomWeighting();
	}

	public static T GetRandomFromSet<T>(IList<T> set) where T : IRandomWeighting {
		float total = 0.0f;
		foreach (T item in set) {
			total += Mathf.Max(0.0f, item.GetRandomWeighting());
		}
		if (total <= 0.0f) {
			return default(T);
		}
		float pick = Random.Range(0.0f, total);
		T last = default(T);
		foreach (T item in set) {
			float weight = Mathf.Max(0.0f, item.GetRandomWeighting());
			if (weight <= 0.0f) {
				continue;
			}
			last = item;
			if (pick < weight) {
				return item;
			}
			pick -= weight;
		}
		return last;
	}
}
