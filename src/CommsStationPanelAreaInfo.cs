/*
 * Fills one area entry: sets its two-line name and shows exactly one of three state objects,
 * current area, reachable or unreachable, using AreaManager's current area and MissionManager's
 * forward reachability check.
 */
using UnityEngine;

public class CommsStationPanelAreaInfo : MonoBehaviour
{
	[SerializeField]
    private TextSetter m_nameText;
	
	[SerializeField]
	private GameObject m_objectiveExistsHereHierarchy;
	
	[SerializeField]
	private GameObject m_visitedHierarchy;
	
	[SerializeField]
	private GameObject m_isCurrentAreaHierarchy;

	[SerializeField]
	private GameObject m_cannotTravelToHierarchy;

    [SerializeField]
    private GameObject m_canTravelToHierarchy;
    
    [SerializeField]
    private GameObject m_navBeaconTaggedHierarchy;

    private AreaData m_areaData;
    
    public void SetUp(AreaData ad)
    {
        m_areaData = ad;
        
        m_nameText.SetText(m_areaData.GetFullNameFormattedTwoLine());
        
        // The current-area check comes first, so the current area never shows a reachable or
        // unreachable marker even if the reachability check would say otherwise.
        if (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() == ad)
		{
			m_isCurrentAreaHierarchy.SetActive(true);
			m_cannotTravelToHierarchy.SetActive(false);
			m_canTravelToHierarchy.SetActive(false);
		}
		else
		{
			m_isCurrentAreaHierarchy.SetActive(false);
			
			if(JalreFen.Singleton<MissionManager>.Instance.IsAreaReachableForward(ad))
			{
				m_canTravelToHierarchy.SetActive(true);
				m_cannotTravelToHierarchy.SetActive(false);
			}
			else
			{
				m_cannotTravelToHierarchy.SetActive(true);
				m_canTravelToHierarchy.SetActive(false);
			}
		}
    }
}
