/*
 * Drives a texture-painting screen. Setup loads a livery texture, sizes the canvas quad and its
 * alpha backdrop to the texture's pixel dimensions, and seeds the undo history and the colour
 * swatches. Pointer input comes as StartPaint, then repeated Paint calls with UV pairs, then
 * EndPaint. A normal stroke snapshots the pixels once at its start, so the whole stroke undoes as
 * one step. Fill, eraser and colour-picker modes switch each other off when turned on. Save hands
 * the edited texture to CustomLiveryTextures and closes the popup; cancel writes back the pixels
 * captured at Setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomLiveryCanvasState : MonoBehaviour
{
	/// <summary>
	/// Describes one brush: a stamp texture whose alpha marks the pixels it paints, a button sprite
	/// name, and a size whose parity sets a half-texel cursor offset.
	/// </summary>
	[Serializable]
	public class ToolInfo
	{
		[SerializeField]
		public Texture2D m_stamp;

		[SerializeField]
		public string m_spriteName;

		[SerializeField]
		public int m_toolSize;
	}

	[SerializeField]
	private MeshRenderer m_meshRenderers;

	[SerializeField]
	private Transform m_alphaBackground;

	[SerializeField]
	private ToolInfo[] m_toolInformation;

	[SerializeField]
	private GameObject m_toolButtonPrefab;

	[SerializeField]
	private LayoutGrid m_toolLayout;

	[SerializeField]
	private CustomLiveryCursor m_cursor;

	[SerializeField]
	private CustomLiveryColorSelect m_colorSelect;

	[SerializeField]
	private UISelectable m_saveCloseButton;

	[SerializeField]
	private UISelectable m_cancelButton;

	[SerializeField]
	private UISelectable m_undoButton;

	[SerializeField]
	private TwoStateButtonSimpleHierarchy m_fillButton;

	[SerializeField]
	private TwoStateButton m_eraserSelectable;

	[SerializeField]
	private TwoStateButtonSimpleHierarchy m_colourPickerSelectable;

	[SerializeField]
	private string m_colourPickerSpriteName;

	[SerializeField]
	private string m_fillBucketSpriteName;

	[SerializeField]
	private GameObject m_toolsControlsGamepad;

	[SerializeField]
	private GameObject m_canvasControlsGamepad;

	[SerializeField]
	private UIInteractionFilterHookToEvent m_switchToCanvasHook;

	[SerializeField]
	private UIInteractionFilterHookToEvent m_switchToToolsHook;

	[SerializeField]
	private UIInteractionFilterHookToEvent m_undoHook;

	/// <summary>
	/// Filled in Awake with one tool per m_toolInformation entry; Setup selects index 0, so at
	/// least one entry must exist.
	/// </summary>
	private List<CustomLiveryTool> m_spawnedTools = new List<CustomLiveryTool>();

	private bool m_fillMode;

	private bool m_erasing;

	private bool m_colourPicking;

	private Color m_selectedColor;

	/// <summary>
	/// Pixel copy taken in Setup; CancelAndClose writes it back to discard every edit.
	/// </summary>
	private Color[] m_initialState;

	private Material m_material;

	private Texture2D m_texture;

	private CustomLiveryTool m_currentTool;

	private CustomLiveryUndoSystem m_undoSys;

	private ShipUpgradeEquippableLiveryCatalogueItem m_catItem;

	/// <summary>
	/// Must run after Awake, because it uses m_spawnedTools and m_material, which Awake creates.
	/// </summary>
	public void Setup(ShipUpgradeEquippableLiveryCatalogueItem item)
	{
		SelectTool(m_spawnedTools[0]);
		m_texture = item.GetTexture();
		m_cursor.SetTextureSize(m_texture.width, m_texture.height);
		m_initialState = m_texture.GetPixels();
		m_catItem = item;
		m_meshRenderers.transform.localScale = new Vector3(m_texture.width, m_texture.height, 1f);
		m_alphaBackground.localScale = new Vector3(m_texture.width, m_texture.height, 1f);
		m_material.mainTexture = m_texture;
		// History size 15; the undo button stays disabled until the first snapshot is pushed.
		m_undoSys = new CustomLiveryUndoSystem(m_texture.width, m_texture.height, 15);
		m_undoButton.SetInteractionEnabled(enabled: false);
		m_colorSelect.InitialiseFromColors(m_initialState);
	}

	/// <summary>
	/// Fill and colour-pick act at once and return. Fill pushes its own snapshot through
	/// ApplyToTexture, and a pick changes no pixels. A brush stroke only snapshots here; Paint does
	/// the drawing.
	/// </summary>
	public void StartPaint(Vector2 initialUv)
	{
		if (m_fillMode)
		{
			DoFill(initialUv);
			return;
		}
		if (m_colourPicking)
		{
			DoColourPick(initialUv);
			return;
		}
		m_undoSys.PushState(m_texture.GetPixels());
		m_undoButton.SetInteractionEnabled(enabled: true);
	}

	/// <summary>
	/// Erasing paints transparent black. In picker mode each drag step samples again at toUv. In
	/// fill mode nothing happens, because the fill already ran in StartPaint.
	/// </summary>
	public void Paint(Vector2 fromUv, Vector2 toUv)
	{
		if (!m_fillMode && !m_colourPicking)
		{
			Color color = m_selectedColor;
			if (m_erasing)
			{
				color = new Color(0f, 0f, 0f, 0f);
			}
			m_currentTool.DoPaint(m_texture, fromUv, toUv, color);
		}
		else if (m_colourPicking)
		{
			DoColourPick(toUv);
		}
	}

	public void EndPaint()
	{
		// A pick lasts one press: releasing turns the picker off, which brings back the brush
		// preview.
		if (m_colourPicking)
		{
			SelectColourPicker(shouldColourPick: false);
		}
	}

	/// <summary>
	/// Choosing any colour leaves eraser mode, so the next stroke paints that colour.
	/// </summary>
	public void SelectColor(Color c)
	{
		m_selectedColor = c;
		SelectEraser(isErasing: false);
		m_cursor.SetColour(c);
	}

	public void SelectTool(CustomLiveryTool tool)
	{
		// Null on the first call, made from Setup.
		if (m_currentTool != null)
		{
			m_currentTool.SetActiveTool(isActive: false);
		}
		m_currentTool = tool;
		m_currentTool.SetActiveTool(isActive: true);
		m_cursor.SetTool(tool);
	}

	/// <summary>
	/// Fill and picker modes call this to hide the brush highlight and cursor preview while they
	/// are active.
	/// </summary>
	public void SetToolEnabled(bool enabled)
	{
		m_currentTool.SetActiveTool(enabled);
		m_cursor.SetPreviewEnabled(enabled);
	}

	private void Awake()
	{
		// Reading .material gives this renderer its own material instance; Setup later puts the
		// livery texture on it.
		m_material = m_meshRenderers.material;
		m_saveCloseButton.OnClick += SaveAndClose;
		m_cancelButton.OnClick += CancelAndClose;
		m_eraserSelectable.OnClick += delegate
		{
			SelectEraser(!m_erasing);
		};
		m_fillButton.OnClick += delegate
		{
			SelectFill(!m_fillMode);
		};
		m_undoButton.OnClick += DoUndo;
		m_colourPickerSelectable.OnClick += delegate
		{
			SelectColourPicker(!m_colourPicking);
		};
		foreach (ToolInfo toolInfo in m_toolInformation)
		{
			// Each tool button is parented under the layout grid. RepositionChildren runs once,
			// after all buttons exist.
			GameObject toolButton = UnityEngine.Object.Instantiate(m_toolButtonPrefab);
			toolButton.transform.parent = m_toolLayout.transform;
			CustomLiveryTool tool = toolButton.GetComponent<CustomLiveryTool>();
			tool.Setup(this, toolInfo);
			m_spawnedTools.Add(tool);
		}
		m_toolLayout.RepositionChildren();
		// The gamepad hooks swap which set of control hints is shown, tools or canvas.
		m_switchToCanvasHook.OnAction += delegate
		{
			m_toolsControlsGamepad.SetActive(value: false);
			m_canvasControlsGamepad.SetActive(value: true);
		};
		m_switchToToolsHook.OnAction += delegate
		{
			m_toolsControlsGamepad.SetActive(value: true);
			m_canvasControlsGamepad.SetActive(value: false);
		};
		m_undoHook.OnAction += DoUndo;
	}

	/// <summary>
	/// The change guard keeps the cross-calls finite. SelectEraser, SelectFill and
	/// SelectColourPicker call each other only with false, and that returns at once when the mode
	/// is already off. The cursor is tinted white while erasing.
	/// </summary>
	private void SelectEraser(bool isErasing)
	{
		if (m_erasing != isErasing)
		{
			m_erasing = isErasing;
			m_eraserSelectable.SetHighlighted(m_erasing);
			if (m_erasing)
			{
				SelectColourPicker(shouldColourPick: false);
				SelectFill(shouldFill: false);
				m_cursor.SetColour(Color.white);
			}
			else
			{
				m_cursor.SetColour(m_selectedColor);
			}
		}
	}

	private void SaveAndClose()
	{
		JalreFen.Singleton<CustomLiveryTextures>.Instance.SetCustomLivery(m_texture, m_catItem.GetCustomRef(), m_catItem.GetCustomIndex());
		JalreFen.Singleton<JalreFen.UIPopupManager>.Instance.DismissCurrentPopup();
	}

	private void CancelAndClose()
	{
		m_texture.SetPixels(m_initialState);
		m_texture.Apply();
		JalreFen.Singleton<JalreFen.UIPopupManager>.Instance.DismissCurrentPopup();
	}

	/// <summary>
	/// Turning fill off re-enables the brush preview through SetToolEnabled and hides the bucket
	/// sprite.
	/// </summary>
	private void SelectFill(bool shouldFill)
	{
		if (m_fillMode != shouldFill)
		{
			m_fillMode = shouldFill;
			if (m_fillMode)
			{
				SelectEraser(isErasing: false);
				SelectColourPicker(shouldColourPick: false);
				m_cursor.SetToolSpriteName(m_fillBucketSpriteName);
			}
			m_cursor.SetToolSpriteActive(m_fillMode);
			SetToolEnabled(!m_fillMode);
			m_fillButton.SetHighlighted(m_fillMode);
		}
	}

	private void SelectColourPicker(bool shouldColourPick)
	{
		if (m_colourPicking != shouldColourPick)
		{
			m_colourPicking = shouldColourPick;
			if (m_colourPicking)
			{
				SelectEraser(isErasing: false);
				SelectFill(shouldFill: false);
				m_cursor.SetToolSpriteName(m_colourPickerSpriteName);
			}
			m_cursor.SetToolSpriteActive(m_colourPicking);
			SetToolEnabled(!m_colourPicking);
			m_colourPickerSelectable.SetHighlighted(m_colourPicking);
		}
	}

	/// <summary>
	/// Flood fill over 4-connected pixels whose RGB lies within 0.01 of the seed colour; alpha is
	/// ignored. The start pixel is floor(uv * size). For example, uv (0.5, 0.25) on a 64x32 texture
	/// gives (32, 8), index 32 + 8*64 = 544. The early return skips a fill that would change
	/// nothing and add an undo entry.
	/// </summary>
	private void DoFill(Vector3 uvSamplePoint)
	{
		Color seedColor = m_texture.GetPixelBilinear(uvSamplePoint.x, uvSamplePoint.y);
		if (CompareRGB(seedColor, m_selectedColor))
		{
			return;
		}
		List<int> pending = new List<int>();
		HashSet<int> visited = new HashSet<int>();
		pending.Add(CoordToIndex(Mathf.FloorToInt(uvSamplePoint.x * (float)m_texture.width), Mathf.FloorToInt(uvSamplePoint.y * (float)m_texture.height)));
		Color[] pixels = m_texture.GetPixels();
		while (pending.Count > 0)
		{
			// A pixel can be queued twice before it is visited. The second time it already holds
			// the selected colour, which the early return guarantees does not match the seed, so
			// it is skipped.
			int index = pending[0];
			int x = 0;
			int y = 0;
			IndexToCoord(index, out x, out y);
			visited.Add(index);
			pending.RemoveAt(0);
			// Pixels that don't match are marked visited but neither recoloured nor expanded, so
			// they form the fill's boundary.
			if (CompareRGB(pixels[index], seedColor))
			{
				pixels[index] = m_selectedColor;
				int rightIndex = CoordToIndex(x + 1, y);
				if (rightIndex != -1 && !visited.Contains(rightIndex))
				{
					pending.Add(rightIndex);
				}
				int leftIndex = CoordToIndex(x - 1, y);
				if (leftIndex != -1 && !visited.Contains(leftIndex))
				{
					pending.Add(leftIndex);
				}
				int downIndex = CoordToIndex(x, y - 1);
				if (downIndex != -1 && !visited.Contains(downIndex))
				{
					pending.Add(downIndex);
				}
				int upIndex = CoordToIndex(x, y + 1);
				if (upIndex != -1 && !visited.Contains(upIndex))
				{
					pending.Add(upIndex);
				}
			}
		}
		// Snapshots the pre-fill pixels before writing, so undo restores them.
		ApplyToTexture(pixels);
	}

	private void DoColourPick(Vector2 uvSamplePoint)
	{
		Color pixelBilinear = m_texture.GetPixelBilinear(uvSamplePoint.x, uvSamplePoint.y);
		m_colorSelect.SelectColor(pixelBilinear);
	}

	/// <summary>
	/// Per-channel tolerance of 0.01 on red, green and blue; alpha takes no part.
	/// </summary>
	private bool CompareRGB(Color colA, Color colB)
	{
		bool redMatches = Mathf.Abs(colA.r - colB.r) < 0.01f;
		bool blueMatches = Mathf.Abs(colA.b - colB.b) < 0.01f;
		bool greenMatches = Mathf.Abs(colA.g - colB.g) < 0.01f;
		return redMatches && blueMatches && greenMatches;
	}

	/// <summary>
	/// Row-major index, or -1 outside the texture, which the fill uses to skip neighbours off the
	/// edge.
	/// </summary>
	private int CoordToIndex(int x, int y)
	{
		if (x >= 0 && y >= 0 && x < m_texture.width && y < m_texture.height)
		{
			return x + y * m_texture.width;
		}
		return -1;
	}

	private void IndexToCoord(int index, out int x, out int y)
	{
		y = index / m_texture.width;
		x = index % m_texture.width;
	}

	/// <summary>
	/// Restores the newest snapshot and disables the button once none remain; PopState needs at
	/// least one snapshot.
	/// </summary>
	private void DoUndo()
	{
		m_texture.SetPixels(m_undoSys.PopState());
		m_texture.Apply();
		m_undoButton.SetInteractionEnabled(m_undoSys.UndoMovesAvailable() > 0);
	}

	/// <summary>
	/// Snapshot first, then write and upload, so one undo step reverts this whole change.
	/// </summary>
	private void ApplyToTexture(Color[] cols)
	{
		m_undoSys.PushState(m_texture.GetPixels());
		m_texture.SetPixels(cols);
		m_texture.Apply();
		m_undoButton.SetInteractionEnabled(enabled: true);
	}
}
