/*
 * On start, gives the configured area's information the configured music type hint override.
 */
using UnityEngine;

public class OverrideMusicHintType : MonoBehaviour
{
    [SerializeField]
    private AreaData m_forArea;

    [SerializeField]
    private AreaData.AreaMusicTypeHint m_override;

    private void Start()
    {
        AreaManager.Instance.GetAreaInformation(m_forArea).SetMusicTypeHintOverride(m_override);
    }
}
