// Stand-in for the Unity engine's AsyncOperation: done once the engine stand-in has carried out the
// request (at the end of the frame it was made in, unless scene activation is held back).
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> m_completed;

        public bool isDone { get; private set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else m_completed += value;
            }
            remove { m_completed -= value; }
        }

        internal void Complete()
        {
            isDone = true;
            progress = 1.0f;
            if (m_completed != null) m_completed(this);
        }
    }
}
