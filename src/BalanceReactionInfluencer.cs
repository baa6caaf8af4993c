/*
 * Adds a static influence, weighted by m_influence, to the BalanceReactionState singleton while
 * enabled and removes it on disable. Each enable builds a fresh influence from the last difficulty
 * value set, and SetDifficultyValue also updates the live one.
 */
using UnityEngine;

public class BalanceReactionInfluencer : MonoBehaviour {

    [SerializeField]
    private float m_influence;

    private float m_difficultyValue = 0f;

    BalanceReactionState.BalanceInfluence m_thisBi;

    void OnEnable()
    {
        m_thisBi = new BalanceReactionState.BalanceInfluence(m_difficultyValue, m_influence, "");
        if ( JalreFen.Singleton<BalanceReactionState>.Instance != null )
        {
            JalreFen.Singleton<BalanceReactionState>.Instance.RegisterBalanceInfluence(m_thisBi);
        }
    }

    void OnDisable()
    {
        // Removal is skipped when the state has already unregistered everything in its own
        // OnDisable.
        if ( m_thisBi != null && m_thisBi.IsRegistered() && JalreFen.Singleton<BalanceReactionState>.Instance != null )
        {
            JalreFen.Singleton<BalanceReactionState>.Instance.RemoveBalanceInfluence(m_thisBi);
        }
    }

    public void SetDifficultyValue( float difficulty)
    {
        m_difficultyValue = difficulty;

        if ( m_thisBi != null )
        {
            m_thisBi.SetDifficultyKick(difficulty);
        }
    }
}
