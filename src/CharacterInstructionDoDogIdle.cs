/*
 * Makes a dog wander between walk nodes. Each time a countdown runs out, it returns its current
 * node, books a new free one, and queues a walk there that may include sniffing. Half the time the
 * next countdown is a random pause of 0.5 to 3 seconds; otherwise it is set to -1, so the next run
 * picks again. Cancelling returns the held node.
 */
using System;
using UnityEngine.AI;
using UnityEngine;

public class CharacterInstructionDoDogIdle : CharacterInstructionBase {
    private BattleStationCrewIdleNavigation m_idleInfo;
    private NavMeshArea m_navMeshArea;
    private float m_delayTime;
    private Transform m_currentWalkNode;
    private EnemyBoarderVoiceAudio m_voiceAudio;
    private bool m_isPaused;
    public CharacterInstructionDoDogIdle(CharacterAvatar avatar, BattleStationCrewIdleNavigation idleInfo, NavMeshArea navMesh) : base(avatar) {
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
        // m_delayTime starts at 0, so the first run subtracts deltaTime, goes negative and picks a
        // node right away.
        m_delayTime -= Time.deltaTime;

        if (m_delayTime < 0.0f) {
            if (m_currentWalkNode != null) {
                m_idleInfo.ReturnWalkNode(m_currentWalkNode);
                m_currentWalkNode = null;
            }
            // Two independent coin flips, each about 50%: one decides whether the walk includes
            // sniffing, the other whether a pause follows.
            bool shouldSniff = UnityEngine.Random.Range(0.0f, 10.0f) > 5.0f;
            if (UnityEngine.Random.Range(0.0f, 10.0f) > 5.0f) {
                m_delayTime = UnityEngine.Random.Range(0.5f, 3.0f);
            } else {
                // A negative delay means the very next run of this instruction returns the node
                // and picks another.
                m_delayTime = -1.0f;
            }
            m_currentWalkNode = m_idleInfo.GetAvailableWalkNode();
            // With no free walk node, nothing is queued and a later run tries again.
            if (m_currentWalkNode != null) {
                GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionWalkToLocationDogSniff(GetAvatar(), m_currentWalkNode.position, m_navMeshArea, true, shouldSniff), this);
            }
        }



        return InstructionBaseRunResult.IsStillRunning;
    }
}
