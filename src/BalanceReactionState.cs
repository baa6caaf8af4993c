/*
 * Combines registered influences into one difficulty value in -1..1 and follows it with a smoothed
 * tracer, which the tests and getters read. Static influences stay until removed. Timed ones count
 * down and may fade, and Update drops them once expired. Each Update takes the weighted average of
 * the influences outside a dead zone, clamps it, and moves the tracer toward it with a damped
 * velocity.
 */
using UnityEngine;
using System.Collections.Generic;

public class BalanceReactionState : JalreFen.Singleton<BalanceReactionState>
{
    List<BalanceInfluence> m_currentInfluencers = new List<BalanceInfluence>();
    List<DebugInfo> m_registeredDebugInfos = new List<DebugInfo>();

    float m_currentDifficulty = 0f;
    float m_difficultyTracer = 0;
    float m_difficultyVelocity = 0;

    public enum SingleAxisTest { Ignore, GreaterThan, LessThan };

    public void DoBalanceAdjust( float amt, float weight, float time, string debugName)
    {
        // The five-argument constructor takes time before fade and weight, so weight and time
        // change places here. An influence made this way always fades.
        BalanceInfluence bi = new BalanceInfluence(amt, time, true, weight, debugName);

        RegisterBalanceInfluence(bi);
    }

    public void RegisterBalanceInfluence(BalanceInfluence bi)
    {
        // There is no duplicate check, so registering the same influence twice makes it count
        // twice in Update.
        m_currentInfluencers.Add(bi);

        bi.SetRegistered(true);
    }

    public void RemoveBalanceInfluence(BalanceInfluence bi)
    {
        m_currentInfluencers.Remove(bi);

        bi.SetRegistered(false);
    }

    //==========================================================================
    void OnEnable()
    {

    }

    void OnDisable()
    {
        // Marking every influence unregistered lets their owners skip removal once the list is
        // cleared.
        foreach( BalanceInfluence i in m_currentInfluencers )
        {
            i.SetRegistered(false);
        }

        m_currentInfluencers.Clear();
    }

    public void RegisterDebugInfo( DebugInfo db )
    {
        m_registeredDebugInfos.Add( db ); 
    }

    public void RemoveDebugInfo( DebugInfo db )
    {
        m_registeredDebugInfos.Remove( db );
    }

    int m_numNormalEventsInARow = 0;

    public void RegisterNormalEvent()
    {
        ++m_numNormalEventsInARow;
    }

    public void RegisterBreakEvent()
    {
        m_numNormalEventsInARow = 0;
   
    }


	//============================================================================================
	// Update this thing.
	void Update()
	{
        float weightingAdder = 0;
        float difficultySum = 0;

        float dt = Time.deltaTime; 
		
		// Expired influences are gathered and removed after the loop, because removing from the
		// list inside foreach would throw.
		List<BalanceInfluence> toBeRemoved = new List<BalanceInfluence>();
		foreach( BalanceInfluence b in m_currentInfluencers )
		{
            if( b.IsStatic() == false )
            {
                b.Update( dt );
                
                // An expired influence still counts this frame. If it fades, its difficulty is
                // already 0 and falls inside the dead zone.
                if (b.IsExpired() == true)
                {
                    toBeRemoved.Add( b ); 
                }
            }

            float adj = Mathf.Clamp(b.GetDifficulty(), -1, 1 );
            float w = b.GetWeight();
            // Values within ±0.25 add neither difficulty nor weight. Example: 0.5 at weight 1 and
            // -1 at weight 3 give (0.5 - 3) / 4 = -0.625, while an influence of 0.2 is ignored.
            if( adj < -0.25f || adj > 0.25f )
            {
                difficultySum += adj * w;
                weightingAdder += w; 
            }

		}

        foreach (BalanceInfluence b in toBeRemoved)
        {
            m_currentInfluencers.Remove(b);
        }

        // When nothing gets past the dead zone, the sum stays 0 and the difficulty drops to 0.
        if (weightingAdder != 0)
        {
            difficultySum /= weightingAdder; // divide in average
        }
		
        float prevDifficulty = m_currentDifficulty;

        // Set the current difficulty.
		m_currentDifficulty = Mathf.Clamp(difficultySum, -1, 1);


		// The tracer follows m_currentDifficulty like a damped spring: a weak pull toward the
		// target, a kick from any jump in it, and decay scaled by frame time. Example at dt 0.1
		// with the target jumping from 0 to 1: velocity gains 0.025 plus 0.2, the tracer moves
		// 0.0225, and velocity decays to 0.21375.
		float divergence = m_currentDifficulty - m_difficultyTracer;
		m_difficultyVelocity += divergence * Time.deltaTime * 0.25f;

        m_difficultyVelocity += (m_currentDifficulty - prevDifficulty) * Time.deltaTime * 2;
        
        m_difficultyTracer += m_difficultyVelocity * Time.deltaTime;

        m_difficultyVelocity -= m_difficultyVelocity * Time.deltaTime * 0.5f;
	}

	//==========================================================================
	// True if we pass the test. False if Fail.
	public bool PassTest( float difficulty, SingleAxisTest diffFilt )
    {
        bool passed = false;

        switch( diffFilt )
        {
            case SingleAxisTest.Ignore: passed = true; break; 
            // GreaterThan passes when the tracer is at or above the given value, and LessThan when
            // it is at or below it. The unsmoothed current difficulty is not used.
            case SingleAxisTest.GreaterThan: passed = difficulty <= m_difficultyTracer; break;
            case SingleAxisTest.LessThan: passed = difficulty >= m_difficultyTracer; break; 
        }

        return passed; 
    }

    public int GetNumberOfNonBreakEvents()
    {
        return m_numNormalEventsInARow;
    }

    /// <summary>
    /// Returns the live list, so any change the caller makes alters what Update processes.
    /// </summary>
    public List<BalanceInfluence> GetAll()
    {
        return m_currentInfluencers;
    }

    public float GetDifficultyAdjust()
    {
        return Mathf.Clamp(m_difficultyTracer, -1, 1);
    }

    public float GetDifficultyAdjust01()
    {
        // The tracer can overshoot through its velocity, so it is clamped here. A tracer of -1
        // maps to 0, 0 maps to 0.5, and 1 maps to 1.
        return 0.5f + Mathf.Clamp(m_difficultyTracer, -1, 1) * 0.5f;
    }

    //========================================================================================================
    public class BalanceInfluence
    {
        /// <summary>
        /// One influence: a difficulty kick and a weight, either static or timed with a countdown
        /// that the state's Update decrements.
        /// </summary>
        float m_difficulty = 0;

        bool m_isStatic = false;
        float m_countdownToRemoval;
        float m_countdownMax; 
        bool m_fade;

        float m_weight;

        string m_debugName;

        bool m_isRegistered = false; 

        public BalanceInfluence( float difficultyKick, float weight, string debugName )
        {
            m_fade = false;
            m_isStatic = true; 
            m_difficulty = difficultyKick;
            m_weight = weight;
            m_debugName = debugName; 
        }

        public BalanceInfluence( float difficultyKick, float time, bool fade, float weight, string debugName )
        {
            m_countdownMax = m_countdownToRemoval = time;

            m_fade = fade;

            m_difficulty = difficultyKick;

            m_weight = weight;

            m_isStatic = false;

            m_debugName = debugName;
        }

        public void SetRegistered( bool registered )
        {
            m_isRegistered = registered; 
        }

        public bool IsRegistered()
        {
            return m_isRegistered; 
        }

        public string GetDebugName()
        {
            return m_debugName; 
        }

        public void SetDifficultyKick( float difficultyKick )
        {
            m_difficulty = difficultyKick;
        }

        public bool IsStatic()
        {
            return m_isStatic; 
        }

        public bool IsExpired()
        {
            return m_countdownToRemoval < 0;
        }

        public void Update( float dt )
        {
            m_countdownToRemoval -= dt;
        }

        public float GetDifficulty()
        {
            if( m_fade == true )
            {
                // Fading scales the kick linearly by the fraction of time left. Example: a kick of
                // 0.8 with time 4 and 1 second left gives 0.2.
                return m_difficulty * Mathf.Clamp01(m_countdownToRemoval / m_countdownMax); 
            }

            return m_difficulty; 
        }

        public float GetWeight()
        {
            return m_weight;
        }
    }

    //========================================================================================================
    public class DebugInfo
    {
        public string m_infoString;
    }

}
