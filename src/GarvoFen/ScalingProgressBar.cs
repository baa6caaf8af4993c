/*
 * Shows progress by scaling one local axis, x by default or y, to the value times a maximum scale,
 * and skips calls that repeat the last value.
 */
using UnityEngine;

namespace GarvoFen
{
    public class ScalingProgressBar : IProgressBar
    {
        [SerializeField]
        private float m_maxScale = 1;

        [SerializeField]
        private bool m_clamp = true;

        [SerializeField]
        private bool m_yAxis = false;

        /// <summary>
        /// Starting at float.MaxValue makes the first SetValue call apply unless that call also
        /// passes float.MaxValue.
        /// </summary>
        private float m_currentValue = float.MaxValue;

        public override void SetValue(float value)
        {
            if(value != m_currentValue)
            {
                Vector3 toChange = transform.localScale;
                if (m_yAxis)
                {
                    // With a max scale of 2, a value of 1.5 gives 2 when clamped and 3 when not,
                    // and the other axes keep their scale.
                    toChange.y = m_clamp ? Mathf.Clamp01(value) * m_maxScale : value * m_maxScale;
                }
                else
                {
                    toChange.x = m_clamp ? Mathf.Clamp01(value) * m_maxScale : value * m_maxScale;
                }

                transform.localScale = toChange;
                m_currentValue = value;
            }
        }
    }
}
