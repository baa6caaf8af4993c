using UnityEngine;

/// <summary>
/// Builds a hidden copy of this object's renderer that draws the outline material over the same
/// mesh. The copy starts disabled; whoever flashes the outline switches it on.
/// </summary>
public class OutlineMesh : MonoBehaviour
{
	[SerializeField]
	private Material m_outlineMaterial;

	private Renderer m_clonedRenderer;

	/// <summary>
	/// Created on first use, so the clone exists even when asked for before Awake.
	/// </summary>
	public Renderer GetClonedRenderer()
	{
		if (m_clonedRenderer == null)
		{
			CreateClone();
		}
		return m_clonedRenderer;
	}

	private void Awake()
	{
		if (m_clonedRenderer == null)
		{
			CreateClone();
		}
	}

	private void CreateClone()
	{
		GameObject clone = new GameObject(gameObject.name + "_Outline");
		clone.layer = gameObject.layer;
		clone.transform.SetParent(transform, false);
		SkinnedMeshRenderer skinned = GetComponent<SkinnedMeshRenderer>();
		if (skinned != null)
		{
			SkinnedMeshRenderer clonedSkinned = clone.AddComponent<SkinnedMeshRenderer>();
			clonedSkinned.bones = skinned.bones;
			clonedSkinned.rootBone = skinned.rootBone;
			m_clonedRenderer = clonedSkinned;
		}
		else
		{
			clone.AddComponent<MeshFilter>();
			m_clonedRenderer = clone.AddComponent<MeshRenderer>();
		}
		Material[] materials = new Material[GetComponent<Renderer>().sharedMaterials.Length];
		for (int i = 0; i < materials.Length; i++)
		{
			materials[i] = m_outlineMaterial;
		}
		m_clonedRenderer.sharedMaterials = materials;
		m_clonedRenderer.enabled = false;
		UpdateMesh();
	}

	/// <summary>
	/// Copies the source renderer's current mesh to the outline; call after swapping the mesh.
	/// </summary>
	public void UpdateMesh()
	{
		if (m_clonedRenderer == null)
		{
			CreateClone();
			return;
		}
		SkinnedMeshRenderer skinned = GetComponent<SkinnedMeshRenderer>();
		if (skinned != null)
		{
			((SkinnedMeshRenderer)m_clonedRenderer).sharedMesh = skinned.sharedMesh;
		}
		else
		{
			MeshFilter source = GetComponent<MeshFilter>();
			if (source != null)
			{
				m_clonedRenderer.GetComponent<MeshFilter>().sharedMesh = source.sharedMesh;
			}
		}
	}
}
