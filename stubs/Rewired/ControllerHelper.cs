// Stand-in for the Rewired input package's controller helpers (ReInput.controllers and
// Player.controllers): a list of controllers plus the one last used. A host adds controllers and
// marks one as last active; with none set, GetLastActiveController returns null (keyboard-only).
using System.Collections.Generic;

namespace Rewired
{
    public class ControllerHelper
    {
        private readonly List<Controller> m_controllers = new List<Controller>();
        private Controller m_lastActive;

        public ControllerHelper()
        {
        }

        public ControllerHelper(Player owner)
        {
            this.owner = owner;
        }

        /// The player these controllers belong to, or null for ReInput.controllers.
        public Player owner { get; private set; }

        public IList<Joystick> Joysticks
        {
            get
            {
                List<Joystick> result = new List<Joystick>();
                foreach (Controller c in m_controllers)
                {
                    Joystick j = c as Joystick;
                    if (j != null)
                    {
                        result.Add(j);
                    }
                }
                return result;
            }
        }

        public Controller GetLastActiveController()
        {
            return m_lastActive;
        }

        // Host-facing ------------------------------------------------------------------------

        public void AddController(Controller controller)
        {
            if (controller != null && !m_controllers.Contains(controller))
            {
                m_controllers.Add(controller);
            }
        }

        /// Marks the controller as the one last used (adding it if needed); null clears it.
        public void SetLastActiveController(Controller controller)
        {
            AddController(controller);
            m_lastActive = controller;
        }
    }
}
