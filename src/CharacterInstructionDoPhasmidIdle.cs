/*
 * Wanders an idle creature between walk nodes, picking a new free node every 1.5 to 2.5 seconds
 * and queueing a walk to it. On the run after each pick it may play an idle voice line. The node
 * held from the previous pick is returned before a new one is booked, and cancelling returns it
 * too.
 */
using System;
using UnityEngine.AI;
using UnityEngine;

public class CharacterInstructionDoPhasmidIdle : CharacterInstructionBase {
    private BattleStationCrewIdleNavigation m_idleInfo;
    private NavMeshArea m_navMeshArea;
    private float m_delayTime;
    private Transform m_currentWalkNode;
    private EnemyBoarderVoiceAudio m_voiceAudio;
    private bool m_isPaused;
    public CharacterInstructionDoPhasmidIdle(CharacterAvatar avatar, BattleStationCrewIdleNavigation idleInfo, NavMeshArea navMesh) : base(avatar) {
        m_voiceAudio = avatar.GetComponent<EnemyBoarderVoiceAudio>();
        m_navMeshArea = navMesh;
        m_idleInfo = idleInfo;
    }
    public override bool CanCancel() {
        return true;
    }
    public override void DoCancel() {
        if (m_currentWalkNode != null) {
            m_idleInfo.ReturnWalkNode(m_currentWalkNode);
            m_currentWalkNode = null;
        }
    }
    public override void DoBegin() {
    }
    public override void DoFinish() {
    }

    public override InstructionBaseRunResult Run() {
        // The delay starts at 0, so the first run picks a node straight away.
        m_delayTime -= Time.deltaTime;

        // m_isPaused is set when a node is picked and cleared on the next run, so the roughly 25%
        // chance of idle audio is rolled once per pick.
        if (m_isPaused) {
            if (UnityEngine.Random.Range(0.0f, 1.0f) > 0.75f) {
                m_voiceAudio.DoIdleAudio();
            }
            m_isPaused = false;
        }

        if (m_delayTime < 0.0f) {
            if (m_currentWalkNode != null) {
                m_idleInfo.ReturnWalkNode(m_currentWalkNode);
                m_currentWalkNode = null;
            }
            m_currentWalkNode = m_idleInfo.GetAvailableWalkNode();
            // With no free walk node, nothing is queued and a later run tries again.
            if (m_currentWalkNode != null) {
                GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionWalkToLocation(GetAvatar(), m_currentWalkNode.position, m_navMeshArea, true), this);
            }
            // The delay resets even when no node was free, so the next attempt waits the full
            // interval.
            m_delayTime = UnityEngine.Random.Range(1.5f, 2.5f);
            m_isPaused = true;
        }



        return InstructionBaseRunResult.IsStillRunning;
    }
}
