/*
 * On Awake, activates the target if the saved campaign's completed missions contain the reference,
 * and deactivates it otherwise.
 */
using UnityEngine;

public class MissionCompletedSetActive : MonoBehaviour
{
    [SerializeField] private string m_missionReference;
    [SerializeField] private GameObject m_toActivate;

    private void Awake()
    {
        m_toActivate.SetActive(JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetCompletedMissions().Contains(m_missionReference));
    }
}
