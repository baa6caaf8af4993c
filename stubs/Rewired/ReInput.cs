// Stand-in for the Rewired input package's ReInput: the static entry point that holds the players and
// controllers. A host or test sets input through the players (Player.SetButton / SetAxis) and calls
// EndFrame once per frame so GetButtonDown / GetButtonUp compare against the previous frame.
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        private static PlayerHelper s_players = new PlayerHelper();
        private static ControllerHelper s_controllers = new ControllerHelper();
        private static bool s_hookedToEngine;

        static ReInput()
        {
            HookToEngine();
        }

        public static bool isReady { get; set; } = true;

        public static PlayerHelper players
        {
            get { return s_players; }
        }

        public static ControllerHelper controllers
        {
            get { return s_controllers; }
        }

        /// Copies every player's current button and axis values into its previous-frame values.
        /// The engine's frame loop calls this at the end of each frame (it is also hooked to
        /// EngineLoop.FrameEnded; calling it twice in one frame does no harm).
        public static void EndFrame()
        {
            foreach (Player p in s_players.AllPlayers)
            {
                p.EndFrame();
            }
        }

        /// Drops all players, controllers and input state and starts again with one player.
        public static void Reset()
        {
            s_players = new PlayerHelper();
            s_controllers = new ControllerHelper();
            isReady = true;
        }

        private static void HookToEngine()
        {
            if (s_hookedToEngine)
            {
                return;
            }
            s_hookedToEngine = true;
            EngineLoop.FrameEnded += EndFrame;
        }
    }
}
