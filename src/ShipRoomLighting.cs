/*
 * Drives a room's lit materials from lighting configurations chosen by ship state. Update picks a
 * configuration each frame from reactor health, room alert, oxygen, breach and stealth, and queues
 * it. The Start coroutine loops without end, taking queued configurations in order and
 * cross-fading colors from the old one to the next over half a second. With nothing queued, it
 * pulses the current configuration's gradients instead. Colors go to one shared
 * MaterialPropertyBlock for the listed renderers and to each FlashManager's own block, and the
 * last written values are kept for the getters.
 */
using System.Collections;
using System.Collections.Generic;
using JalreFen;
using UnityEngine;

public class ShipRoomLighting : MonoBehaviour
{
	/// <summary>
	/// The highlight, shadow and rim getters return the last colors the coroutine wrote, which
	/// during a fade are blended values rather than either configuration's own.
	/// </summary>
	public Color GetCurrentHighlightColor()
	{
		return this.m_currentHighlightColor;
	}

	public Color GetCurrentShadowColor()
	{
		return this.m_currentShadowColor;
	}

	public Color GetCurrentCharacterRimColor()
	{
		return this.m_currentCharacterRimColor;
	}

	/// <summary>
	/// Queues a configuration unless it is already current or already last in the queue, so a
	/// choice repeated every frame is added once. Example: current A, queue [B]; asking for B adds
	/// nothing, while asking for A gives [B, A], so the room fades to B and then back to A.
	/// </summary>
	private void SetLightingConfig(ShipRoomLightingConfiguration configuration)
	{
		if (this.m_currentLighting == configuration)
		{
			return;
		}
		if (this.m_transitions.Count != 0 && this.m_transitions[this.m_transitions.Count - 1] == configuration)
		{
			return;
		}
		this.m_transitions.Add(configuration);
	}

	public ShipRoomLightingConfiguration GetCurrentLightingConfig()
	{
		return this.m_currentLighting;
	}

	/// <summary>
	/// Sets the starting configuration directly, with no fade, before Update or the coroutine run.
	/// </summary>
	private void Awake()
	{
		this.m_currentLighting = this.m_defaultLighting;
	}

	private Material GetSharedMaterialFor(Material inMaterial)
	{
		return this.m_sharedMaterialHolder.GetFor(inMaterial);
	}

	/// <summary>
	/// Changes to the shared block reach these renderers only when it is applied again here, so
	/// this runs after each batch of SetColor calls.
	/// </summary>
	private void UpdatePropertyBlock()
	{
		foreach (MeshRenderer renderer in this.m_meshesWithoutFlashableObjects)
		{
			renderer.SetPropertyBlock(this.m_materialPropertyBlock);
		}
	}

	private IEnumerator Start()
	{
		this.m_materialPropertyBlock = new MaterialPropertyBlock();
		foreach (MeshRenderer meshRenderer in this.m_meshes)
		{
			// Each renderer's material is swapped for the one the SharedMaterialHolder returns for
			// it, then it gets the shared block and joins the update list.
			meshRenderer.sharedMaterial = this.GetSharedMaterialFor(meshRenderer.sharedMaterial);
			meshRenderer.SetPropertyBlock(this.m_materialPropertyBlock);
			this.m_meshesWithoutFlashableObjects.Add(meshRenderer);
		}
		// Renderers a FlashManager reports are taken back out, so their colors arrive only through
		// that manager's block and SetPropertyBlockChanged.
		foreach (FlashManager flashManager in this.m_flashableObjects)
		{
			foreach (MeshRenderer flashRenderer in flashManager.GetRenderers())
			{
				this.m_meshesWithoutFlashableObjects.Remove(flashRenderer);
			}
		}
		// m_t advances only after the outer yield, so it stands still while a fade runs.
		for (;;)
		{
			float t = this.GetLerpTime();
			// Pulsing needs an empty queue and a positive pulseRate; otherwise, with nothing
			// queued, the colors keep whatever was last written.
			if (this.m_currentLighting != null && this.m_transitions.Count == 0 && this.m_currentLighting.pulseRate > 0f)
			{
				Color emissiveColor = this.m_currentLighting.emissive.Evaluate(t);
				Color highlightColor = this.m_currentLighting.highlights.Evaluate(t);
				Color shadowColor = this.m_currentLighting.shadow.Evaluate(t);
				// Block writes and flash notifications happen only for a color that differs by
				// FastEquals from the stored one.
				if (!this.m_currentEmissionColor.FastEquals(emissiveColor) || !this.m_currentHighlightColor.FastEquals(highlightColor) || !this.m_currentShadowColor.FastEquals(shadowColor))
				{
					if (!this.m_currentEmissionColor.FastEquals(emissiveColor))
					{
						this.m_materialPropertyBlock.SetColor("_EmissionColorPRD", emissiveColor);
						foreach (FlashManager flashManager in this.m_flashableObjects)
						{
							flashManager.GetMaterialPropertyBlock().SetColor("_EmissionColorPRD", emissiveColor);
							flashManager.SetPropertyBlockChanged();
						}
					}
					if (!this.m_currentHighlightColor.FastEquals(highlightColor))
					{
						this.m_materialPropertyBlock.SetColor("_HighlightColorPRD", highlightColor);
						foreach (FlashManager flashManager in this.m_flashableObjects)
						{
							flashManager.GetMaterialPropertyBlock().SetColor("_HighlightColorPRD", highlightColor);
							flashManager.SetPropertyBlockChanged();
						}
					}
					if (!this.m_currentShadowColor.FastEquals(shadowColor))
					{
						this.m_materialPropertyBlock.SetColor("_ShadowColorPRD", shadowColor);
						foreach (FlashManager flashManager in this.m_flashableObjects)
						{
							flashManager.GetMaterialPropertyBlock().SetColor("_ShadowColorPRD", shadowColor);
							flashManager.SetPropertyBlockChanged();
						}
					}
					this.UpdatePropertyBlock();
					this.m_currentEmissionColor = emissiveColor;
					this.m_currentShadowColor = shadowColor;
					this.m_currentHighlightColor = highlightColor;
				}
				// The rim color has no shader property here; it is only stored for
				// GetCurrentCharacterRimColor.
				this.m_currentCharacterRimColor = this.m_currentLighting.characterRim.Evaluate(t);
			}
			else if (this.m_transitions.Count > 0)
			{
				// With no current configuration there is nothing to fade from, so the first queued
				// one is adopted at once and shows on a later pulsing pass.
				if (this.m_currentLighting == null)
				{
					this.m_currentLighting = this.m_transitions[0];
					this.m_transitions.RemoveAt(0);
				}
				else
				{
					Color prevColEmissive = this.m_currentLighting.emissive.Evaluate(t);
					Color prevColHighlight = this.m_currentLighting.highlights.Evaluate(t);
					Color prevColShadow = this.m_currentLighting.shadow.Evaluate(t);
					Color prevColCharacterRim = this.m_currentLighting.characterRim.Evaluate(t);
					this.m_currentLighting = this.m_transitions[0];
					this.m_transitions.RemoveAt(0);
					// The fade lasts s_transitionRate seconds, one step per frame, with blend
					// factor i / 0.5; at i = 0.25 each color is halfway. Targets are evaluated at
					// the same t throughout. A request queued meanwhile waits, then fades from the
					// configuration just reached.
					for (float i = 0f; i < ShipRoomLighting.s_transitionRate; i += Time.deltaTime)
					{
						Color targetEmissive = this.m_currentLighting.emissive.Evaluate(t);
						Color targetHighlight = this.m_currentLighting.highlights.Evaluate(t);
						Color targetShadow = this.m_currentLighting.shadow.Evaluate(t);
						Color targetCharacterRim = this.m_currentLighting.characterRim.Evaluate(t);
						Color fadedEmissive = Color.Lerp(prevColEmissive, targetEmissive, i / ShipRoomLighting.s_transitionRate);
						Color fadedHighlight = Color.Lerp(prevColHighlight, targetHighlight, i / ShipRoomLighting.s_transitionRate);
						Color fadedShadow = Color.Lerp(prevColShadow, targetShadow, i / ShipRoomLighting.s_transitionRate);
						Color fadedCharacterRim = Color.Lerp(prevColCharacterRim, targetCharacterRim, i / ShipRoomLighting.s_transitionRate);
						this.m_materialPropertyBlock.SetColor("_EmissionColorPRD", fadedEmissive);
						this.m_materialPropertyBlock.SetColor("_HighlightColorPRD", fadedHighlight);
						this.m_materialPropertyBlock.SetColor("_ShadowColorPRD", fadedShadow);
						foreach (FlashManager flashManager in this.m_flashableObjects)
						{
							flashManager.GetMaterialPropertyBlock().SetColor("_EmissionColorPRD", fadedEmissive);
							flashManager.GetMaterialPropertyBlock().SetColor("_HighlightColorPRD", fadedHighlight);
							flashManager.GetMaterialPropertyBlock().SetColor("_ShadowColorPRD", fadedShadow);
							flashManager.SetPropertyBlockChanged();
						}
						this.UpdatePropertyBlock();
						this.m_currentEmissionColor = targetEmissive;
						this.m_currentHighlightColor = fadedHighlight;
						this.m_currentShadowColor = fadedShadow;
						this.m_currentEmissionColor = fadedEmissive;
						this.m_currentCharacterRimColor = fadedCharacterRim;
						yield return null;
					}
				}
			}
			yield return null;
			this.m_t += Time.deltaTime;
		}
	}

	private void Update()
	{
		// Fixed order: reactor critical, then sub-critical, then the room's alert, then oxygen,
		// then stealth, then default. Example: with no reactor or room alert, oxygen 0.7
		// unbreached gives the low-oxygen alert, 0.4 or any breach gives the fatal one, and 0.95
		// falls through to stealth or default.
		if (this.m_reactor.GetHealthStatus().GetCurrentState() == ShipSystemHealthReactor.CurrentState.Critical)
		{
			this.SetLightingConfig(this.m_criticalAlert);
			return;
		}
		if (this.m_reactor.GetHealthStatus().GetCurrentState() == ShipSystemHealthReactor.CurrentState.SubCritical)
		{
			// In the sub-critical state, only the below-half-or-breached test applies; the 0.9
			// threshold is not checked here.
			if (this.m_shipRoomAtmosphere.GetRoomOxygenNormalised() < 0.5f || this.m_shipRoomAtmosphere.IsBreached())
			{
				this.SetLightingConfig(this.m_subCriticalWithLowOxygenAlert);
				return;
			}
			this.SetLightingConfig(this.m_subCriticalAlert);
			return;
		}
		else if (this.m_relatedRoom.IsShowingAlert())
		{
			this.SetLightingConfig(this.m_standardAlert);
			return;
		}
		else
		{
			if (this.m_shipRoomAtmosphere.GetRoomOxygenNormalised() < 0.9f || this.m_shipRoomAtmosphere.IsBreached())
			{
				if (this.m_shipRoomAtmosphere.GetRoomOxygenNormalised() < 0.5f || this.m_shipRoomAtmosphere.IsBreached())
				{
					this.SetLightingConfig(this.m_lowOxygenFatalAlert);
					return;
				}
				this.SetLightingConfig(this.m_lowOxygenAlert);
				return;
			}
			else
			{
				if (this.m_motionController.IsStealthed())
				{
					this.SetLightingConfig(this.m_stealthLighting);
					return;
				}
				this.SetLightingConfig(this.m_defaultLighting);
				return;
			}
		}
	}

	/// <summary>
	/// PingPong bounces m_t between 0 and pulseRate and the configuration's curve reshapes the
	/// result. Example: pulseRate 2 and m_t 3 give PingPong 1, so the curve is read at 1. Returns 0
	/// with no current configuration.
	/// </summary>
	public float GetLerpTime()
	{
		if (this.m_currentLighting != null)
		{
			return this.m_currentLighting.m_curve.Evaluate(Mathf.PingPong(this.m_t, this.m_currentLighting.pulseRate));
		}
		return 0f;
	}

	[SerializeField]
	private MeshRenderer[] m_meshes;

	[SerializeField]
	private ShipRoomLightingConfiguration m_defaultLighting;

	[SerializeField]
	private ShipRoomAtmosphere m_shipRoomAtmosphere;

	[SerializeField]
	private ShipReactor m_reactor;

	[SerializeField]
	private ShipRoomArea m_relatedRoom;

	[SerializeField]
	private PlayerShipMotionControl m_motionController;

	[SerializeField]
	private ShipRoomLightingConfiguration m_standardAlert;

	[SerializeField]
	private ShipRoomLightingConfiguration m_lowOxygenAlert;

	[SerializeField]
	private ShipRoomLightingConfiguration m_lowOxygenFatalAlert;

	[SerializeField]
	private ShipRoomLightingConfiguration m_subCriticalWithLowOxygenAlert;

	[SerializeField]
	private ShipRoomLightingConfiguration m_subCriticalAlert;

	[SerializeField]
	private ShipRoomLightingConfiguration m_criticalAlert;

	[SerializeField]
	private ShipRoomLightingConfiguration m_stealthLighting;

	[SerializeField]
	private SharedMaterialHolder m_sharedMaterialHolder;

	[SerializeField]
	private FlashManager[] m_flashableObjects;

	private List<MeshRenderer> m_meshesWithoutFlashableObjects = new List<MeshRenderer>();

	private ShipRoomLightingConfiguration m_currentLighting;

	private Color m_currentEmissionColor;

	private Color m_currentHighlightColor;

	private Color m_currentShadowColor;

	private Color m_currentCharacterRimColor;

	/// <summary>
	/// Pending configurations in request order, consumed from the front by the coroutine.
	/// </summary>
	private List<ShipRoomLightingConfiguration> m_transitions = new List<ShipRoomLightingConfiguration>();

	private MaterialPropertyBlock m_materialPropertyBlock;

	private float m_t;

	private static float s_transitionRate = 0.5f;

	private static string s_interiorLightingMaterial = "PlayerShip01 (Instance)";
}
