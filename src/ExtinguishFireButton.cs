/*
 * A button on a carried-item panel that sends the panel's character to put out the nearest fire.
 * The fire can be one on the ship or a burning crew member or passenger on board. Hovering
 * previews the walking path for the currently selected crew character, and ending the hover hides
 * the preview. Clicking flashes the target position and queues an extinguish instruction. The
 * button is enabled each frame only while the ship's fire manager lists at least one fire.
 */
using UnityEngine;

public class ExtinguishFireButton : MonoBehaviour
{
    [SerializeField]
    private CarryableItemPanel m_panel;
    [SerializeField]
    private StandardButton m_button;

    // Use this for initialization
    void Start()
    {
        m_button.OnClick += StartExtinguishBehaviour;
        m_button.OnHover += PreviewExtinguishPath;
        m_button.OnHoverEnd += EndPreview;
    }

    /// <summary>
    /// Starts from the fire manager's nearest fire, then checks burning crew and then passengers. A
    /// burning character replaces the current pick when nothing was found yet or when it is
    /// strictly closer, so ties keep the earlier candidate. Returns null when nothing is burning.
    /// </summary>
    IFire GetNearestFire()
    {
        float nearestDist = float.MaxValue;

        IFire extinguisher = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager().GetFireNearest(m_panel.GetCharacter(), true);

        if (extinguisher != null)
        {
            // If the fire manager finds nothing, nearestDist stays at MaxValue and the null check
            // below lets the first burning character win.
            nearestDist = Vector3.Distance(extinguisher.transform.position, m_panel.GetCharacter().transform.position);
        }

        foreach (CharacterAvatar crew in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
        {
            if (crew.GetFireController().IsOnFire() && crew.GetMovementController().IsOnBoardShip())
            {
                float dist = Vector3.Distance(m_panel.GetCharacter().transform.position, crew.transform.position);

                if (extinguisher == null || dist < nearestDist)
                {
                    extinguisher = crew.GetFireController();
                    nearestDist = dist;
                }
            }
        }

        foreach (CharacterAvatar crew in JalreFen.Singleton<PassengerSpawner>.Instance.GetAllPassengers())
        {
            if (crew.GetFireController().IsOnFire() && crew.GetMovementController().IsOnBoardShip())
            {
                float dist = Vector3.Distance(m_panel.GetCharacter().transform.position, crew.transform.position);

                if (extinguisher == null || dist < nearestDist)
                {
                    extinguisher = crew.GetFireController();
                    nearestDist = dist;
                }
            }
        }

        return extinguisher;
    }

    void StartExtinguishBehaviour()
    {
        IFire nearest = GetNearestFire();
        
        if (nearest != null)
        {
            // The target is turned into a ship-local position on the floor plane before it is used
            // for the flash and path.
            Vector3 posn = WorldToShipLocal(nearest.transform.position);

            JalreFen.Singleton<ContextControl>.Instance.GetPathPreview().DoFlash(posn, JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetDefaultNavMeshArea(), posn);
            // The instruction is not given the fire found above. That fire only supplies the
            // flashed position.
            m_panel.GetCharacter().GetInstructionRunner().QueueAction(new CharacterInstructionExtinguishFire(m_panel.GetCharacter(), false), true);
        }
    }

    void EndPreview()
    {
        JalreFen.Singleton<ContextControl>.Instance.GetPathPreview().SetShowing(false);
    }

    void PreviewExtinguishPath()
    {
        IFire nearest = GetNearestFire();

        if (nearest != null)
        {
            Vector3 posn = WorldToShipLocal(nearest.transform.position);

            // The preview path is built for the currently selected crew character, while the
            // nearest fire was measured from the panel's character.
            JalreFen.Singleton<ContextControl>.Instance.GetPathPreview().SetPath(JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter(), posn, JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetDefaultNavMeshArea(), posn);
        }
    }

    Vector3 WorldToShipLocal(Vector3 worldPos)
    {
        Vector3 target = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.InverseTransformPoint(worldPos);
        // Zeroing y puts the target at the ship's local floor height, whatever the height of the
        // fire or character.
        target.y = 0;

        return target;
    }
    
    void Update()
    {
        // Only the fire manager's list is counted here, not the burning crew or passengers that
        // GetNearestFire also considers.
        m_button.SetInteractionEnabled(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager().GetAllFires().Count > 0);
    }
}
