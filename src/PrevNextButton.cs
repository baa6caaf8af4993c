/*
 * Forwards clicks from two selectables to the OnPrevious and OnNext callbacks, and lets callers
 * enable or disable each button.
 */
using UnityEngine;

public class PrevNextButton : MonoBehaviour
{
    [SerializeField]
    UISelectable m_prevButton;
    [SerializeField]
    UISelectable m_nextButton;

    public System.Action OnPrevious;
    public System.Action OnNext;

    private void Awake()
    {
        // The handlers read the field at click time, so callbacks assigned after Awake still fire,
        // and a null callback is ignored.
        m_prevButton.OnClick += () => { if (OnPrevious != null) { OnPrevious.Invoke(); } };
        m_nextButton.OnClick += () => { if (OnNext != null) { OnNext.Invoke(); } };
    }

    public void SetPreviousButtonActive(bool active)
    {
        m_prevButton.SetInteractionEnabled(active);
    }

    public void SetNextButtonActive(bool active)
    {
        m_nextButton.SetInteractionEnabled(active);
    }
}
