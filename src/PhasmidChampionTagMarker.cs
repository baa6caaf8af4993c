using GarvoFen;
using UnityEngine;

public class PhasmidChampionTagMarker : MonoBehaviour {
    [SerializeField]
    private TaggableUIMarker m_tagMarker;

    [SerializeField]
    private TextSetter m_nameTextSetter;

    [SerializeField]
    private ScalingProgressBar m_shieldHealthBar;

    [SerializeField]
    private ScalingProgressBar m_hullHealthBar;

    /// <summary>
    /// Re-reads the champion's name from the tracked item each frame.
    /// </summary>
    private void SetName() {
        EnemyChampionInMission component = m_tagMarker.GetTaggableItem().GetComponent<EnemyChampionInMission>();
        m_nameTextSetter.SetTextFromLanguageString(component.GetChampionData().GetName());
    }

    /// <summary>
    /// Both bars take normalised values; shield and hull health come from the same
    /// EnemyChampionInMission component.
    /// </summary>
    private void Update() {
        SetName();
        EnemyChampionInMission component = m_tagMarker.GetTaggableItem().GetComponent<EnemyChampionInMission>();
        float num = component.GetShieldHealth().GetNormalisedHealth();
        float healthNormalised = component.GetHealthNormalised();
        m_shieldHealthBar.SetValue(num);
        m_hullHealthBar.SetValue(healthNormalised);
    }
}
