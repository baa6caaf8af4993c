/*
 * Keeps an avatar in a congregation slot, setting sitting, chatting or listening animations on
 * each run. Begin marks the area as congregating, and finish or cancel clears that mark. When the
 * area signals that the congregation should end and the instruction was built to leave, it
 * finishes; for seated areas it first queues a stand-up animation.
 */
using UnityEngine;


public class CharacterInstructionDoCongregate : CharacterInstructionBase {
    private BattleStationCongregationArea m_area;
    private float m_chattingTimer;
    private bool m_shouldEverLeave;
    private BattleStationCongregationArea.SlotInformation m_slot;
    private bool m_hasLeft;
    public CharacterInstructionDoCongregate(CharacterAvatar avatar, BattleStationCongregationArea area, BattleStationCongregationArea.SlotInformation slot, bool shouldEverLeave) : base(avatar) {
        m_shouldEverLeave = shouldEverLeave;
        m_area = area;
        m_slot = slot;
    }
    public override bool CanCancel() {
        return true;
    }
    public override void DoCancel() {
        m_area.SetIsCongregating(false);
    }
    public override void DoBegin() {
        m_chattingTimer = UnityEngine.Random.Range(0f, 1f);
        m_area.SetIsCongregating(true);
    }
    public override void DoFinish() {
        m_area.SetIsCongregating(false);
    }

    public override InstructionBaseRunResult Run() {
        // This flag is set once a stand-up has been queued, so any later run ends at once.
        if(m_hasLeft) {
            return InstructionBaseRunResult.IsFinished;
        }


        // Seated areas request the sitting animation again on every run.
        if (m_area.GetAnimationStyle() == BattleStationCongregationArea.SlotPositionAnimationStyle.Seated) {
            GetAvatar().GetAnimation().SetIsSitting();
        }
        m_chattingTimer += UnityEngine.Time.deltaTime;
        if (m_chattingTimer > 10.0f) {
            m_chattingTimer = 0.0f;
        }
        // Chatting or listening only applies when at least two members are active. The member
        // whose slot index matches the area's talking index chats, and the rest listen.
        if (m_area.GetNumberActive() >= 2) {
            if (m_slot.m_index == m_area.GetTalkingIndex()) {
                GetAvatar().GetAnimation().SetIsChatting();
            } else {
                GetAvatar().GetAnimation().SetIsListening();
            }
        }

        // When shouldEverLeave is false, as the sit-only idle passes, this branch never runs and
        // the instruction stays active.
        if (m_area.ShouldEndCongregate() && m_shouldEverLeave) {
            if (m_area.GetAnimationStyle() == BattleStationCongregationArea.SlotPositionAnimationStyle.Seated) {
                // The stand-up is queued as a sub-action with this instruction as its parent
                // before the instruction reports finished.
                m_hasLeft = true;
                // get up
                GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionAnimationNonInterruptable(GetAvatar(), null, null, null, null, "TableStand", null, 1.0f, false, 1.0f, 1.0f), this);

                return InstructionBaseRunResult.IsFinished;

            }
            return InstructionBaseRunResult.IsFinished;
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
