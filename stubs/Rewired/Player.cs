// Stand-in for the Rewired input package's Player: holds this frame's button and axis values and
// last frame's button values per action id. A host or test sets them with SetButton / SetAxis; the
// game reads them with GetButton, GetButtonDown, GetButtonUp, GetAxis and GetAxis2D.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        private readonly Dictionary<int, bool> m_buttons = new Dictionary<int, bool>();
        private readonly Dictionary<int, bool> m_buttonsPrev = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> m_axes = new Dictionary<int, float>();
        private readonly ControllerHelper m_controllers;

        public Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            descriptiveName = name;
            isPlaying = true;
            m_controllers = new ControllerHelper(this);
        }

        public int id { get; private set; }

        public string name { get; set; }

        public string descriptiveName { get; set; }

        public bool isPlaying { get; set; }

        public ControllerHelper controllers
        {
            get { return m_controllers; }
        }

        // Host-facing: set input ------------------------------------------------------------

        /// Sets whether the action's button is held this frame.
        public void SetButton(int actionId, bool pressed)
        {
            m_buttons[actionId] = pressed;
        }

        /// Sets the action's axis value this frame (-1 to 1 for sticks).
        public void SetAxis(int actionId, float value)
        {
            m_axes[actionId] = value;
        }

        /// Sets a pair of axis actions at once, as a stick would.
        public void SetAxis2D(int xActionId, int yActionId, Vector2 value)
        {
            m_axes[xActionId] = value.x;
            m_axes[yActionId] = value.y;
        }

        /// Copies this frame's button values into last frame's; ReInput.EndFrame calls it for every player.
        public void EndFrame()
        {
            m_buttonsPrev.Clear();
            foreach (KeyValuePair<int, bool> kv in m_buttons)
            {
                m_buttonsPrev[kv.Key] = kv.Value;
            }
        }

        // Game-facing: read input -----------------------------------------------------------

        public bool GetButton(int actionId)
        {
            return Read(m_buttons, actionId);
        }

        public bool GetButtonDown(int actionId)
        {
            return Read(m_buttons, actionId) && !Read(m_buttonsPrev, actionId);
        }

        public bool GetButtonUp(int actionId)
        {
            return !Read(m_buttons, actionId) && Read(m_buttonsPrev, actionId);
        }

        public float GetAxis(int actionId)
        {
            return Read(m_axes, actionId);
        }

        public Vector2 GetAxis2D(int xActionId, int yActionId)
        {
            return new Vector2(Read(m_axes, xActionId), Read(m_axes, yActionId));
        }

        private static bool Read(Dictionary<int, bool> values, int actionId)
        {
            bool v;
            return values.TryGetValue(actionId, out v) && v;
        }

        private static float Read(Dictionary<int, float> values, int actionId)
        {
            float v;
            return values.TryGetValue(actionId, out v) ? v : 0f;
        }
    }
}
