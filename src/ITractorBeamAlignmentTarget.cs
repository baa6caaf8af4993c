/*
 * Base for objects a tractor beam can align with. Subclasses supply the soft collider, the engaged
 * state and how to react to alignment. The display name is looked up from the language catalogue
 * once and cached, unless SetObjectName sets it first.
 */
using UnityEngine;

public abstract class ITractorBeamAlignmentTarget : MonoBehaviour
{
    [SerializeField]
    [NamedText]
    private string m_objectName;
    private ProcessedLanguageData.ProcessedString m_cachedName = null;

    public abstract SoftCollider GetSoftCollider();

    public ProcessedLanguageData.ProcessedString GetObjectName()
    {
        if (m_cachedName == null)
        {
            m_cachedName = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_objectName).GetProcessed();
        }

        return m_cachedName;
    }

    public void SetObjectName(ProcessedLanguageData.ProcessedString name)
    {
        m_cachedName = name;
    }

    public abstract void SetAligned(bool isAligned, TractorBeam tb);

    public abstract bool IsEngaged();
}
