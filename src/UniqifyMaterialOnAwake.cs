/*
 * Gives each listed renderer its own copy of every shared material at Awake, so changing one
 * renderer's material leaves the others untouched.
 */
using UnityEngine;

public class UniqifyMaterialOnAwake : MonoBehaviour {
	[SerializeField]
	private Renderer[] m_renderers;

	void Awake () {
		foreach(var r in m_renderers)
		{
			var shared = r.sharedMaterials;
			for(int i=0;i<shared.Length;i++)
			{
				shared[i] = Object.Instantiate(shared[i]);
			}
			r.sharedMaterials = shared;
		}
	}
}
