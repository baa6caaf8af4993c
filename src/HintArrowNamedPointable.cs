using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives an object a name that tutorial and tip pointer hints can point at. Enabled pointables are
/// kept in one list for the pointer manager to search.
/// </summary>
public class HintArrowNamedPointable : MonoBehaviour
{
    private static List<HintArrowNamedPointable> s_allEnabled = new List<HintArrowNamedPointable>();

    [SerializeField]
    private string m_name;

    public void SetName(string newName)
    {
        m_name = newName;
    }

    public string GetName()
    {
        return m_name;
    }

    /// <summary>
    /// Adds every enabled pointable with exactly this name to results.
    /// </summary>
    public static void FindAllNamed(string pointableName, List<GameObject> results)
    {
        foreach (HintArrowNamedPointable pointable in s_allEnabled)
        {
            if (pointable.m_name == pointableName)
            {
                results.Add(pointable.gameObject);
            }
        }
    }

    private void OnEnable()
    {
        s_allEnabled.Add(this);
    }

    private void OnDisable()
    {
        s_allEnabled.Remove(this);
    }
}
