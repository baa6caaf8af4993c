/*
 * A button that sends the panel's character to heal the nearest eligible crew member or passenger.
 * An eligible target is incapacitated, on board, offers a heal interaction to that character and
 * has no current heal contracts. Hovering previews the path for the selected crew character.
 * Clicking flashes the target and queues an interact-with-item instruction carrying a new heal
 * contract. Update repeats the same eligibility test to enable the button whenever at least one
 * eligible target exists.
 */
using UnityEngine;

public class HealCrewmemberButton : MonoBehaviour
{
    [SerializeField]
    private CarryableItemPanel m_panel;
    [SerializeField]
    private StandardButton m_button;

    // Use this for initialization
    void Start()
    {
        m_button.OnClick += StartHealBehaviour;
        m_button.OnHover += PreviewHealPath;
    }

    /// <summary>
    /// Crew are scanned first, then passengers. Because the comparison is strict, a tie keeps the
    /// first one found. Returns null when nobody is eligible.
    /// </summary>
    CharacterAvatar GetNearestToHeal()
    {
        float nearestDist = float.MaxValue;

        CharacterAvatar avatar = null;
        foreach (CharacterAvatar crew in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
        {
            // Targets that already have any heal contract are skipped, as are those whose heal
            // interaction returns null for the panel's character.
            if (crew.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated && crew.GetMovementController().IsOnBoardShip() && crew.GetHealInteraction().GetInteraction(m_panel.GetCharacter()) != null && crew.GetHealInteraction().GetNumCurrentContracts() == 0)
            {
                float dist = Vector3.Distance(m_panel.GetCharacter().transform.position, crew.transform.position);

                if (dist < nearestDist)
                {
                    avatar = crew;
                    nearestDist = dist;
                }
            }
        }
        foreach (CharacterAvatar crew in JalreFen.Singleton<PassengerSpawner>.Instance.GetAllPassengers())
        {
            if (crew.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated && crew.GetMovementController().IsOnBoardShip() && crew.GetHealInteraction().GetInteraction(m_panel.GetCharacter()) != null && crew.GetHealInteraction().GetNumCurrentContracts() == 0)
            {
                float dist = Vector3.Distance(m_panel.GetCharacter().transform.position, crew.transform.position);

                if (dist < nearestDist)
                {
                    avatar = crew;
                    nearestDist = dist;
                }
            }
        }

        return avatar;
    }

    void StartHealBehaviour()
    {
        CharacterAvatar target = GetNearestToHeal();

        if (target != null)
        {
            // The target's own ship-local position is used both for the flash and as the
            // destination.
            Vector3 posn = target.GetPositionConverter().GetShipLocalPosition();

            JalreFen.Singleton<ContextControl>.Instance.GetPathPreview().DoFlash(posn, JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetDefaultNavMeshArea(), posn);
            // The contract is created only at click time, from the interaction fetched again for
            // the panel's character. After that, the target's contract count is no longer zero, so
            // it drops out of later searches.
            m_panel.GetCharacter().GetInstructionRunner().QueueAction(new CharacterInstructionInteractWithItem(m_panel.GetCharacter(), target.GetHealInteraction().CreateContract(m_panel.GetCharacter(), target.GetHealInteraction().GetInteraction(m_panel.GetCharacter()))), true);
        }
    }

    void PreviewHealPath()
    {
        CharacterAvatar target = GetNearestToHeal();

        if (target != null)
        {
            Vector3 posn = target.GetPositionConverter().GetShipLocalPosition();

            // As with the fire button, the path is for the currently selected crew character,
            // while the target was chosen by distance from the panel's character.
            JalreFen.Singleton<ContextControl>.Instance.GetPathPreview().SetPath(JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter(), posn, JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetDefaultNavMeshArea(), posn);
        }
    }

    void Update()
    {
        bool interactable = false;
        // The loops do not stop at the first match; interactable becomes true if any crew member
        // or passenger passes. This test must match GetNearestToHeal, or the button could be
        // enabled while a click finds no target and does nothing.
        foreach (CharacterAvatar crew in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
        {
            if (crew.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated && crew.GetMovementController().IsOnBoardShip() && crew.GetHealInteraction().GetInteraction(m_panel.GetCharacter()) != null && crew.GetHealInteraction().GetNumCurrentContracts() == 0)
            {
                interactable = true;
            }
        }
        foreach (CharacterAvatar crew in JalreFen.Singleton<PassengerSpawner>.Instance.GetAllPassengers())
        {
            if (crew.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated && crew.GetMovementController().IsOnBoardShip() && crew.GetHealInteraction().GetInteraction(m_panel.GetCharacter()) != null && crew.GetHealInteraction().GetNumCurrentContracts() == 0)
            {
                interactable = true;
            }
        }

        m_button.SetInteractionEnabled(interactable);
    }
}
