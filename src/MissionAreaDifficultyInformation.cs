/*
 * Exposes an area's difficulty modifier (default 1) and, on Awake, sets the linked balance
 * influencer's difficulty value to -1.
 */
using UnityEngine;

public class MissionAreaDifficultyInformation : MonoBehaviour
{
    [SerializeField] private int m_difficultyModifier = 1;
    [SerializeField] private BalanceReactionInfluencer m_influencer;

    public int GetDifficultyModifier()
    {
        return m_difficultyModifier;
    }

    private void Awake()
    {
        m_influencer.SetDifficultyValue(-1.0f);
    }
}
