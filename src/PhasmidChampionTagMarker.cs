/*
 * Fills a champion's tag marker with its name and with normalised shield and hull health. The
 * values are read each frame from the EnemyChampionInMission on the tagged object.
 */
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

    private void SetName() {
        EnemyChampionInMission champion = m_tagMarker.GetTaggableItem().GetComponent<EnemyChampionInMission>();
        m_nameTextSetter.SetTextFromLanguageString(champion.GetChampionData().GetName());
    }

    private void Update() {
        // The name is set again every frame, as is the EnemyChampionInMission lookup that follows.
        SetName();
        EnemyChampionInMission champion = m_tagMarker.GetTaggableItem().GetComponent<EnemyChampionInMission>();
        float shieldHealthNormalised = champion.GetShieldHealth().GetNormalisedHealth();
        float healthNormalised = champion.GetHealthNormalised();
        m_shieldHealthBar.SetValue(shieldHealthNormalised);
        m_hullHealthBar.SetValue(healthNormalised);
    }
}
