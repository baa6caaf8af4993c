/*
 * Mirrors ship room lighting on the last active DualShock 4 controller's light bar. Update
 * advances a timer every frame. While the UI stack is in controller mode, it asks GetColor for the
 * most urgent room colour and sends it through SetColorToController. OnDestroy sets a fixed colour
 * when the component goes away.
 */
using UnityEngine;
using Rewired;
using Rewired.ControllerExtensions;

public class ControllerLighting : MonoBehaviour {

    /// <summary>
    /// Seconds accumulated since this component started updating, used as the input to the pulse
    /// animation.
    /// </summary>
    private float m_t;

    private void OnDestroy()
    {
        Color result = new Color(0.2f, 0.2f, 0.4f, 0.5f);
        SetColorToController(result);
    }

    private void SetColorToController(Color result)
    {
        // Only player 0's last active controller is used, and nothing is sent when there is no
        // controller or it has no DualShock 4 extension.
        Controller cont = ReInput.players.GetPlayer(0).controllers.GetLastActiveController();
        if (cont != null)
        {
            DualShock4Extension extensionDualShock = cont.GetExtension<DualShock4Extension>();
            if (extensionDualShock != null)
            {
                extensionDualShock.SetLightColor(result);
            }
        }
    }

    private Color GetColor(out bool found)
    {
        ShipRoomArea[] allrooms = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipRoomLookup().GetAllRooms();
        ShipRoomLightingConfiguration highestFound = null;
        // Starting at -1 lets any config with priority 0 or above win. Because the comparison is
        // strict, ties keep the first room found: priorities 2, 5, 5 pick the first 5.
        int highestPriority = -1;

        foreach (ShipRoomArea item in allrooms)
        {
            ShipRoomLightingConfiguration current = item.GetLighting().GetCurrentLightingConfig();
            
            if(current.m_priority > highestPriority)
            {
                highestPriority = current.m_priority;
                highestFound = current;
            }
        }

        if(highestFound != null)
        {
            // PingPong runs the timer up to pulseRate and back down. With m_t 3 and pulseRate 2
            // the value is 1, which the curve and then the gradient turn into a colour.
            float pingPong = Mathf.PingPong(m_t, highestFound.pulseRate);
            float eval = highestFound.m_curve.Evaluate(pingPong);
            Color result = highestFound.shadow.Evaluate(eval);


            found = true;
            return result;
        }
        // Reached when there are no rooms or no config has priority above -1, and the caller then
        // leaves the light unchanged.
        found = false;
        return Color.white;
    }

    private void Update()
    {
        bool stackIsController = false;

        if (JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
        {
            stackIsController = true;
        }

        // The timer advances even outside controller mode, so the pulse keeps running between
        // switches.
        m_t += Time.deltaTime;

        if (stackIsController)
        {
            bool found;
            Color result = GetColor(out found);

            if (found)
            {
                SetColorToController(result);
            }
        }
    }
}
