using UnityEngine;

/// <summary>
/// A colour gradient kept as an asset, so several objects can share it.
/// </summary>
public class ReusableGradient : ScriptableObject
{
    [SerializeField]
    private Gradient m_gradient;

    public Gradient GetGradient()
    {
        return m_gradient;
    }
}
