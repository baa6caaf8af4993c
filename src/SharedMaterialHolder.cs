using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out one runtime copy per source material, so everything asking for the same material gets
/// the same instance and a change to it shows on all of them.
/// </summary>
public class SharedMaterialHolder : MonoBehaviour
{
	private Dictionary<Material, Material> m_sharedMaterials = new Dictionary<Material, Material>();

	/// <summary>
	/// A material that is itself one of the shared copies is returned as it is.
	/// </summary>
	public Material GetFor(Material source)
	{
		if (source == null)
		{
			return null;
		}
		Material shared;
		if (!m_sharedMaterials.TryGetValue(source, out shared))
		{
			if (m_sharedMaterials.ContainsValue(source))
			{
				return source;
			}
			shared = Instantiate(source);
			m_sharedMaterials[source] = shared;
		}
		return shared;
	}

	private void OnDestroy()
	{
		foreach (Material m in m_sharedMaterials.Values)
		{
			Destroy(m);
		}
		m_sharedMaterials.Clear();
	}
}
