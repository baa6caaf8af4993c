// Stand-in for the Rewired input package's Controller: an input device with an id, name, type,
// connection state, any extensions (such as a DualShock 4's light and motion) a host attaches, and a pad's vibration levels.
using System.Collections.Generic;
using Rewired.ControllerExtensions;
using UnityEngine;

namespace Rewired
{
    public class Controller
    {
        private readonly List<ControllerExtension> m_extensions = new List<ControllerExtension>();

        public Controller(int id, string name, ControllerType type)
        {
            this.id = id;
            this.name = name;
            this.type = type;
            hardwareName = name;
            isConnected = true;
            enabled = true;
        }

        public int id { get; private set; }

        public string name { get; set; }

        public string hardwareName { get; set; }

        public ControllerType type { get; private set; }

        public bool isConnected { get; set; }

        public bool enabled { get; set; }

        public T GetExtension<T>() where T : ControllerExtension
        {
            foreach (ControllerExtension e in m_extensions)
            {
                T found = e as T;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// Host-facing: attaches an extension (for example a DualShock4Extension) to this controller.
        public void AddExtension(ControllerExtension extension)
        {
            if (extension != null && !m_extensions.Contains(extension))
            {
                extension.controller = this;
                m_extensions.Add(extension);
            }
        }
    }

    /// A gamepad or other joystick-type device, with two vibration motors whose levels it keeps.
    public class Joystick : Controller
    {
        private readonly float[] m_vibration = new float[2];

        public Joystick(int id, string name) : base(id, name, ControllerType.Joystick)
        {
        }

        /// Sets a motor's level, 0 to 1 (out-of-range motors are ignored).
        public void SetVibration(int motorIndex, float motorLevel)
        {
            if (motorIndex >= 0 && motorIndex < m_vibration.Length)
            {
                m_vibration[motorIndex] = Mathf.Clamp01(motorLevel);
            }
        }

        public float GetVibration(int motorIndex)
        {
            return motorIndex >= 0 && motorIndex < m_vibration.Length ? m_vibration[motorIndex] : 0f;
        }
    }

    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20
    }
}
