/*
 * Holds inspector-set references that link a skybox object to an environmental body and to area
 * information.
 */
using UnityEngine;


public class SkyboxEnvironmentalBodyLocator : MonoBehaviour
{
    [SerializeField]
	private AreaEnvironmentalBody m_relatedBody;

    [SerializeField]
    private AreaInformation m_areaInformation;

    public AreaEnvironmentalBody GetRelatedBody()
    {
        return m_relatedBody;
    }

    public AreaInformation GetAreaInformation()
    {
        return m_areaInformation;
    }
}
