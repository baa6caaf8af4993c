/*
 * Inspector settings name a UIInteractionFilter to add, the filters it relies upon, and whether it
 * applies to mouse or controller input; OnDisable returns at once while m_isAdded is false.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoAddUIInteractionFilter : MonoBehaviour 
{
    [SerializeField]
    private UIInteractionFilter m_filterToAdd;
    [SerializeField]
    private UIInteractionFilter[] m_reliesUpon;
    [SerializeField]
    private bool m_addForMouse;
    [SerializeField]
    private bool m_addForController;

    private List<UIInteractionFilter> m_completedFilters;
    private bool m_isAdded;

    private void OnEnable()
    {
    }
    private void OnDisable()
    {
        if (!m_isAdded)
        {
            return;
        }
    }

}
