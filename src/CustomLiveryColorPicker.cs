/*
 * HSV colour picker built from three sliders, a preview sprite and two tinted slider bars. Moving
 * a slider rebuilds the colour from hue, saturation and value, updates the tints and raises
 * OnColorChange. FromColor sets the stored colour, sliders and tints directly and does not invoke
 * OnColorChange itself. The saturation bar is tinted with the pure hue. The value bar is tinted
 * with the hue at the current saturation and full value.
 */
using System;
using UnityEngine;

public class CustomLiveryColorPicker : MonoBehaviour
{
	[SerializeField]
	private SliderBar m_hueSlider;

	[SerializeField]
	private SliderBar m_satSlider;

	[SerializeField]
	private SliderBar m_valSlider;

	[SerializeField]
	private tk2dSlicedSprite m_tintSprite;

	[SerializeField]
	private MeshRenderer m_saturationRenderer;

	[SerializeField]
	private MeshRenderer m_valueRenderer;

	private Material m_satuationTintMaterial;

	private Material m_valueTintMaterial;

	private Color m_color;

	public Action<Color> OnColorChange;

	private void Awake()
	{
		// Reading .material yields a per-renderer instance; OnDestroy destroys both instances.
		m_satuationTintMaterial = m_saturationRenderer.material;
		m_saturationRenderer.material = m_satuationTintMaterial;
		m_valueTintMaterial = m_valueRenderer.material;
		m_valueRenderer.material = m_valueTintMaterial;
		m_hueSlider.OnValueChanged += OnSliderUpdated;
		m_satSlider.OnValueChanged += OnSliderUpdated;
		m_valSlider.OnValueChanged += OnSliderUpdated;
		// Starts at white, so hue and saturation are 0 and value is 1.
		FromColor(Color.white);
	}

	public void FromColor(Color inColor)
	{
		m_color = inColor;
		Color.RGBToHSV(inColor, out var H, out var S, out var V);
		m_hueSlider.SetValue(H);
		m_satSlider.SetValue(S);
		m_valSlider.SetValue(V);
		m_tintSprite.color = m_color;
		m_satuationTintMaterial.SetColor("_Tint", Color.HSVToRGB(H, 1f, 1f));
		m_valueTintMaterial.SetColor("_Tint", Color.HSVToRGB(H, S, 1f));
	}

	public Color GetColor()
	{
		return m_color;
	}

	private void OnSliderUpdated()
	{
		float value = m_hueSlider.GetValue();
		float value2 = m_satSlider.GetValue();
		float value3 = m_valSlider.GetValue();
		// The colour is rebuilt from all three sliders whenever any one of them changes.
		m_color = Color.HSVToRGB(value, value2, value3);
		m_tintSprite.color = m_color;
		m_satuationTintMaterial.SetColor("_Tint", Color.HSVToRGB(value, 1f, 1f));
		m_valueTintMaterial.SetColor("_Tint", Color.HSVToRGB(value, value2, 1f));
		if (OnColorChange != null)
		{
			OnColorChange(m_color);
		}
	}

	/// <summary>
	/// Destroys the two material instances created in Awake.
	/// </summary>
	private void OnDestroy()
	{
		UnityEngine.Object.Destroy(m_satuationTintMaterial);
		UnityEngine.Object.Destroy(m_valueTintMaterial);
	}
}
