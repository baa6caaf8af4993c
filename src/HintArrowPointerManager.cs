/*
 * Each LateUpdate rebuilds the list of objects to mark from the top bar queue's currently shown
 * request, skipping hints hidden for the current input mode, then lines arrows up with those
 * targets. Arrows come from the prefab only when targets outnumber them, are kept for later
 * frames, and spare ones are switched off. Named hints resolve through the enabled pointables, so
 * one name can give several arrows.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts arrows over whatever the top bar's current request points at: named pointables and
/// directly given objects. A hint can be hidden for mouse or for controller play.
/// </summary>
public class HintArrowPointerManager : JalreFen.Singleton<HintArrowPointerManager>
{
    /// <summary>
    /// Each constructor leaves the other fields at their defaults, so a hint made by name is shown
    /// in both input modes.
    /// </summary>
    public class PointerHint
    {
        public string m_pointerName;
        public GameObject m_pointerPointAt;
        public bool m_hideOnMouse;
        public bool m_hideOnController;

        public PointerHint(string pointerName)
        {
            m_pointerName = pointerName;
        }

        public PointerHint(GameObject pointAt, bool hideOnMouse, bool hideOnController)
        {
            m_pointerPointAt = pointAt;
            m_hideOnMouse = hideOnMouse;
            m_hideOnController = hideOnController;
        }
    }

    [SerializeField]
    private GameObject m_arrowPrefab;
    [SerializeField]
    private Vector3 m_arrowOffset = new Vector3(0f, 1f, 0f);

    private List<GameObject> m_arrows = new List<GameObject>();
    private List<GameObject> m_targets = new List<GameObject>();

    private void LateUpdate()
    {
        // Cleared every frame, so targets of a request no longer shown lose their arrows.
        m_targets.Clear();

        TopBarInfoQueue queue = JalreFen.Singleton<TopBarInfoQueue>.Instance;
        TopBarInfoQueue.TopBarRequest current = queue != null ? queue.GetCurrentlyShownRequest() : null;
        if (current != null)
        {
            bool isController = JalreFen.Singleton<UIInteractionStack>.Instance != null && JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack();
            foreach (PointerHint hint in current.GetPointerHints())
            {
                if ((isController && hint.m_hideOnController) || (!isController && hint.m_hideOnMouse))
                {
                    continue;
                }
                if (hint.m_pointerPointAt != null)
                {
                    m_targets.Add(hint.m_pointerPointAt);
                }
                if (!string.IsNullOrEmpty(hint.m_pointerName))
                {
                    HintArrowNamedPointable.FindAllNamed(hint.m_pointerName, m_targets);
                }
            }
        }

        // With no prefab no arrows are made, and targets beyond the existing arrows get none.
        while (m_arrows.Count < m_targets.Count && m_arrowPrefab != null)
        {
            m_arrows.Add(Instantiate(m_arrowPrefab, transform));
        }

        for (int i = 0; i < m_arrows.Count; i++)
        {
            // Arrow i follows target i; with 3 arrows and 2 targets, arrow 2 is hidden.
            bool used = i < m_targets.Count;
            m_arrows[i].SetActive(used);
            if (used)
            {
                m_arrows[i].transform.position = m_targets[i].transform.position + m_arrowOffset;
            }
        }
    }
}
