// Stand-in for the Rewired input package's controller extensions: the base type and the DualShock 4
// extension, which takes the light colour the game sets (nothing shows it) and reports a level
// orientation (identity).
using UnityEngine;

namespace Rewired.ControllerExtensions
{
    public class ControllerExtension
    {
        public Controller controller { get; internal set; }
    }

    public class DualShock4Extension : ControllerExtension
    {
        public void SetLightColor(Color color)
        {
        }

        public Quaternion GetOrientation()
        {
            return Quaternion.identity;
        }
    }
}
