/*
 * Shows an enemy fighter's scanner visuals in response to scanner events from the TaggableUIMarker
 * it subscribes to. A pulse sets a target alpha of 1 unless the TargetIdentifier reports stealth.
 * Each Tick eases the shown alpha toward that target while the target decays back to 0. Turning
 * the scanner off drops the target, and on a stealthed target it also clears the tag.
 */
using System;
using UnityEngine;

public class EnemyFighterTagMarker : MonoBehaviour, UpdateList.ManualUpdateable {
    [SerializeField]
    private TaggableUIMarker m_uiMarker;

    [SerializeField]
    private MeshRenderer[] m_scannerDependentSprites;

    [SerializeField]
    private tk2dBaseSprite[] m_scannerSprites;

    [SerializeField]
    private Color m_pulseColor;

    [SerializeField]
    private bool m_ignoreTargetIdentifier;

    private TargetIdentifier m_targetIdentifier;
    private ShipSystems m_shipSystems;
    private float m_alphaTarget;
    private float m_currentAlpha;
    /// <summary>
    /// Starts at -1, a value the alpha never reaches, so the first Tick always writes the sprite
    /// colour.
    /// </summary>
    private float m_lastAlpha = -1f;

    private void Awake() {
        m_uiMarker.OnPulse += new Action(ScannerPulse);
        m_uiMarker.OnScannerOff += new Action(ScannerOff);
        m_uiMarker.OnSetUp += new Action(SetUp);
    }

    private void SetUp() {
        m_targetIdentifier = m_uiMarker.GetTaggableItem().GetComponent<TargetIdentifier>();
    }

    private void ScannerPulse() {
        if (m_ignoreTargetIdentifier || !m_targetIdentifier.IsStealthed()) {
            m_alphaTarget = 1f;
        }
    }

    private void ScannerOff() {
        m_alphaTarget = 0f;
        if (!m_ignoreTargetIdentifier && m_targetIdentifier.IsStealthed()) {
            m_uiMarker.GetTaggableItem().ClearTag();
        }
    }

    private void OnEnable() {
        UpdateList.RegisterUpdate(this);
    }

    private void OnDisable() {
        UpdateList.DeregisterUpdate(this);
    }

    public void Tick() {
        // This is read before the alpha update, so the renderers follow the previous frame's
        // alpha.
        bool enabled = m_currentAlpha > 0f;
        float alphaGap = m_alphaTarget - m_currentAlpha;
        // Closes ten times the gap per second; at 60 fps about 17% of the remaining gap closes
        // each frame.
        m_currentAlpha += alphaGap * Mathf.Clamp01(Time.deltaTime * 10f);
        if (m_alphaTarget > 0f) {
            // The target falls by 0.25 per second, so after a pulse it reaches 0 four seconds
            // later.
            m_alphaTarget -= Time.deltaTime * 0.25f;
            if (m_alphaTarget < 0f) {
                m_alphaTarget = 0f;
            }
        }
        foreach (MeshRenderer meshRenderer in m_scannerDependentSprites) {
            meshRenderer.enabled = enabled;
        }
        if (m_currentAlpha != m_lastAlpha) {
            foreach (tk2dBaseSprite sprite in m_scannerSprites) {
                sprite.color = new Color(m_pulseColor.r, m_pulseColor.g, m_pulseColor.b, m_currentAlpha);
            }
            m_lastAlpha = m_currentAlpha;
        }
    }
}
