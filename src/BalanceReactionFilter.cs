/*
 * Serializable pair of a threshold and a test that asks the BalanceReactionState singleton whether
 * its smoothed difficulty passes. GreaterThan passes when that difficulty is at or above the
 * threshold.
 */
using UnityEngine;

[System.Serializable]
public class BalanceReactionFilter
{
    [SerializeField]
    private float m_currentDifficultyThreshold;

	[SerializeField]
	private BalanceReactionState.SingleAxisTest m_difficultyTest;

    public bool Passes()
    {
        return JalreFen.Singleton<BalanceReactionState>.Instance.PassTest(m_currentDifficultyThreshold, m_difficultyTest );
    }

    public float GetThreshold()
    {
        return m_currentDifficultyThreshold; 
    }

	public void SetThreshold( float amt )
	{
		m_currentDifficultyThreshold = amt; 
	}

    public BalanceReactionState.SingleAxisTest GetTest()
    {
        return m_difficultyTest;
    }
}
