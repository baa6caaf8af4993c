// Stand-in for the Rewired input package's controller extensions: the base type and the DualShock 4
// extension, which keeps the light colour the game sets and the orientation a host sets.
using UnityEngine;

namespace Rewired.ControllerExtensions
{
    public class ControllerExtension
    {
        public Controller controller { get; internal set; }
    }

    public class DualShock4Extension : ControllerExtension
    {
        private Color m_lightColor = Color.black;
        private Quaternion m_orientation = Quaternion.identity;

        public void SetLightColor(Color color)
        {
            m_lightColor = color;
        }

        public Color GetLightColor()
        {
            return m_lightColor;
        }

        public Quaternion GetOrientation()
        {
            return m_orientation;
        }

        /// Host-facing: sets the pad's orientation as its motion sensors would report it.
        public void SetOrientation(Quaternion orientation)
        {
            m_orientation = orientation;
        }
    }
}
