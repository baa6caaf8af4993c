using System;
using UnityEngine;

/// <summary>
/// Horizontal slider: pressing or dragging along the bar sets a value from 0 at m_minX to 1 at
/// m_maxX (local x), and moves the handle to match.
/// </summary>
public class SliderBar : UISelectable
{
    [SerializeField]
    private Transform m_handle;
    [SerializeField]
    private float m_minX;
    [SerializeField]
    private float m_maxX = 1f;

    private float m_value;

    public event Action OnValueChanged;

    public float GetValue()
    {
        return m_value;
    }

    /// <summary>
    /// Does not raise OnValueChanged; only pointer input does.
    /// </summary>
    public void SetValue(float value)
    {
        m_value = Mathf.Clamp01(value);
        Vector3 pos = m_handle.localPosition;
        pos.x = Mathf.Lerp(m_minX, m_maxX, m_value);
        m_handle.localPosition = pos;
    }

    public override void PressDown(InteractionData id)
    {
        SetFromWorld(id.m_worldRaycastHitPosition);
    }

    public override void Drag(InteractionData id)
    {
        base.Drag(id);
        SetFromWorld(id.m_worldRaycastHitPosition);
    }

    public override void OffDrag(InteractionData id)
    {
        SetFromWorld(id.m_worldRaycastHitPosition);
    }

    public override bool ExcludeFromDirectionalSearches()
    {
        return true;
    }

    private void SetFromWorld(Vector3 worldPos)
    {
        float localX = transform.InverseTransformPoint(worldPos).x;
        SetValue(Mathf.InverseLerp(m_minX, m_maxX, localX));
        if (OnValueChanged != null)
        {
            OnValueChanged();
        }
    }
}
