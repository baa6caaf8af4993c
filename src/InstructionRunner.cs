/*
 * Runs queued InstructionBase objects one at a time from the front of a list. An instruction gets
 * DoBegin when it reaches the front, Run on every update, and DoFinish after Run reports it
 * finished. The run style set in the inspector decides which UpdateList registration drives Tick.
 * Manual registers none, so the owner must call DoUpdate. Enabling and disabling the component is
 * passed on to the front instruction.
 */
using UnityEngine;
using System.Collections.Generic;



public class InstructionRunner : MonoBehaviour, UpdateList.ManualUpdateable
{
    public enum RunStyle
    {
        OnUpdate,
        Manual,
        FixedUpdate,
        LateUpdate,
        FixedUpdateSyncOnly
    };

    [SerializeField]
    private RunStyle m_runStyle = RunStyle.OnUpdate;

    /// <summary>
    /// Records which instruction has had DoBegin, so an instruction is begun only when it first
    /// reaches the front.
    /// </summary>
    private InstructionBase m_lastRunInstruction = null;

    private List<InstructionBase> m_currentInstructions = new List<InstructionBase>(); 

	public void QueueAction( InstructionBase newInstruction, bool cancelOthers = false )
	{
        // Only cancellable instructions are dropped, so any others stay ahead of the new one.
        if( cancelOthers == true )
        {
            CancelAll();
        }

        m_currentInstructions.Add( newInstruction );
	}

    public void QueueSubAction( InstructionBase newInstruction, InstructionBase relatedTo )
    {
        int indexOf = m_currentInstructions.IndexOf( relatedTo );
        if ( indexOf != -1 )
        {
            // Inserting at relatedTo's index puts the new instruction just before it, so it runs
            // first. If relatedTo is missing, nothing is queued. If relatedTo was already running,
            // it gets DoBegin again when it returns to the front, because m_lastRunInstruction
            // then points at the sub-action.
            m_currentInstructions.Insert( indexOf, newInstruction );
        }
    }

    public void CancelAll()
    {
        // Removal waits for a second pass because the list cannot change during foreach. The front
        // instruction is cancelled too if it allows it.
        List<InstructionBase> canceledInstructions = new List<InstructionBase>();

        foreach( InstructionBase i in m_currentInstructions )
        {
            if( i.CanCancel() == true )
            {
                i.DoCancel();
                canceledInstructions.Add( i );
            }
        }

        foreach( InstructionBase i in canceledInstructions )
        {
            m_currentInstructions.Remove( i );
        }
    }

    public bool IsIdle()
    {
        return m_currentInstructions.Count == 0;
    }

    public string GetDebugInfo()
    {
        if( m_currentInstructions.Count == 0 )
        {
            return "IDLE";
        }
        else
        {
            return m_currentInstructions[ 0 ].GetType().ToString() + "\n" + m_currentInstructions[ 0 ].GetDebugInfo();
        }
    }

    public InstructionBase GetFinalInstruction()
    {
        if( m_currentInstructions.Count > 0 )
        {
            return m_currentInstructions[ m_currentInstructions.Count - 1 ];
        }

        return null;
    }

    public InstructionBase GetCurrentInstruction()
    {
        if ( m_currentInstructions.Count > 0 )
        {
            return m_currentInstructions[ 0 ];
        }

        return null;
    }

    //===========================================================
    void OnEnable()
    {
        if ( m_currentInstructions.Count > 0 )
        {
            m_currentInstructions[ 0 ].OnRunnerEnabled();
        }

        switch (m_runStyle)
        {
            case RunStyle.OnUpdate:         UpdateList.RegisterUpdate(this); break;
            case RunStyle.FixedUpdate:      UpdateList.RegisterFixedUpdate(this); break;
            case RunStyle.LateUpdate:       UpdateList.RegisterLateUpdate(this); break;
            case RunStyle.FixedUpdateSyncOnly:      UpdateList.RegisterFixedUpdateSyncOnly(this); break;
            // Manual registers nothing, so updates happen only through explicit DoUpdate or Tick
            // calls.
            case RunStyle.Manual: break;
        }
    }

    //================================================================================
    void OnDisable()
    {
        if ( m_currentInstructions.Count > 0 )
        {
            m_currentInstructions[ 0 ].OnRunnerDisabled();
        }

        switch (m_runStyle)
        {
            case RunStyle.OnUpdate:         UpdateList.DeregisterUpdate(this); break;
            case RunStyle.FixedUpdate:      UpdateList.DeregisterFixedUpdate(this); break;
            case RunStyle.LateUpdate:       UpdateList.DeregisterLateUpdate(this); break;
            case RunStyle.FixedUpdateSyncOnly:      UpdateList.DeregisterFixedUpdateSyncOnly(this); break;
            case RunStyle.Manual: break;
        }
    }

    //================================================================================
    public void Tick()
    {
        DoUpdate();
    }

    //================================================================================
    public void DoUpdate()
    {
        // Each call runs at most one instruction, and the next one begins only on the following
        // call.
        if (m_currentInstructions.Count > 0 )
        {
            InstructionBase toProcess = m_currentInstructions[ 0 ];

            if( toProcess != m_lastRunInstruction )
            {
                toProcess.DoBegin();

                m_lastRunInstruction = toProcess;
            }
            
            InstructionBaseRunResult result = toProcess.Run();

            if (result == InstructionBaseRunResult.IsFinished )
            {
                // Remove from current instructions list
                m_currentInstructions.Remove( toProcess );
                
                // DoFinish runs after removal, so from inside it IsIdle and GetCurrentInstruction
                // already show the next state.
                toProcess.DoFinish();
            }
        }
    }
}
