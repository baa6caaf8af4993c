/*
 * Pushes this component's lighting values into Unity's global RenderSettings each time the object
 * is enabled: skybox material and rotation, ambient mode, colour and intensity, and fog colour and
 * distances.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class AssignSceneSkybox : MonoBehaviour
{
	private void OnEnable()
	{
		// The rotation is written onto the material object before it becomes the skybox.
		this.m_skyboxMaterial.SetInt("Rotation", this.m_skyboxRotation);
		RenderSettings.skybox = this.m_skyboxMaterial;
		RenderSettings.ambientMode = this.m_ambientMode;
		// Flat ambient uses one colour, so it goes to sky, equator and ground alike; other modes
		// leave those three colours untouched.
		if (this.m_ambientMode == AmbientMode.Flat)
		{
			RenderSettings.ambientEquatorColor = this.m_ambientColor;
			RenderSettings.ambientGroundColor = this.m_ambientColor;
			RenderSettings.ambientSkyColor = this.m_ambientColor;
		}
		RenderSettings.ambientIntensity = this.m_ambientIntensityMultiplier;
		RenderSettings.fogColor = this.m_fogColor;
		RenderSettings.fogStartDistance = (float)this.m_fogStart;
		RenderSettings.fogEndDistance = (float)this.m_fogEnd;
	}

	[SerializeField]
	private Material m_skyboxMaterial;

	[SerializeField]
	private int m_skyboxRotation;

	[SerializeField]
	private AmbientMode m_ambientMode;

	[SerializeField]
	private Color m_ambientColor = Color.white;

	[SerializeField]
	private float m_ambientIntensityMultiplier = 2f;

	[SerializeField]
	private Color m_fogColor = Color.black;

	[SerializeField]
	private int m_fogStart = 1000;

	[SerializeField]
	private int m_fogEnd = 4000;
}
