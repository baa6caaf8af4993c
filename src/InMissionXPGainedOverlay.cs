/*
 * Shows a pooled floating label for XP gained, kept in place by a world-tracking UI component and
 * returned to the pool after a fixed delay. Both Setup overloads scale the amount by the objective
 * XP multiplier, insert it into a localised template and reset the age timer.
 */
using UnityEngine;

public class InMissionXPGainedOverlay : MonoBehaviour
{
    [SerializeField]
    private Renderer[] m_renderers;
    [SerializeField]
    private tk2dTextMeshMulti m_text;
    [SerializeField, NamedText]
    private string m_namedText;
    [SerializeField]
    private float m_destroyDelay;
    [SerializeField]
    private TrackUIElementToWorldPosition m_tracking;

    private float m_timeAlive;

    public void Setup(int xpAmt, Vector3 position)
    {
        // Rounded after scaling, so 25 XP with a 1.2 multiplier shows 30.
        xpAmt = Mathf.RoundToInt(xpAmt * ObjectiveManager.Instance.GetXPMultiplier());

        // Reset because pooled objects are reused; without this, a recycled overlay would expire
        // at once.
        m_timeAlive = 0;
        m_text.SetText(LanguageCatalogue.Instance.GetNamedText(m_namedText).GetProcessed(new ProcessedLanguageData.ProcessedString[] { new ProcessedLanguageDataHelpers.ProcessedLanguageInt(xpAmt).GetProcessed() }));
        // Builds the text mesh now, so the new value appears straight away.
        m_text.ForceBuild();
        m_tracking.SetUp(position);
    }

    public void Setup(int xpAmt, Vector3 position, Transform parent)
    {
        xpAmt = Mathf.RoundToInt(xpAmt * ObjectiveManager.Instance.GetXPMultiplier());

        m_timeAlive = 0;
        m_text.SetText(LanguageCatalogue.Instance.GetNamedText(m_namedText).GetProcessed(new ProcessedLanguageData.ProcessedString[] { new ProcessedLanguageDataHelpers.ProcessedLanguageInt(xpAmt).GetProcessed() }));
        m_text.ForceBuild();
        // This overload tracks the position relative to the given parent instead of in world
        // space.
        m_tracking.SetUp(parent, position);
    }

    private void Update()
    {
        m_timeAlive += Time.deltaTime;
        if(m_timeAlive > m_destroyDelay)
        {
            // Lifetime ends by going back to the pool rather than being destroyed.
            PoolManager.Instance.ReturnToPool(gameObject);
        }
    }
}
