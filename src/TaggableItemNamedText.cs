using JalreFen;
using UnityEngine;

/// <summary>
/// On Start, sets the taggable item's label from a localized named text key.
/// </summary>
public class TaggableItemNamedText : MonoBehaviour {
    [SerializeField]
    private TaggableItem m_taggableItem;

    [SerializeField]
    [NamedText]
    private string m_namedText;

    private void Start() {
        m_taggableItem.SetText(Singleton<LanguageCatalogue>.Instance.GetNamedText(m_namedText).GetProcessed());
    }
}
