// Stand-in for the Cinemachine camera package's CinemachineTargetGroup: keeps the list of member
// transforms with their weights and radii.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineTargetGroup : MonoBehaviour
    {
        [Serializable]
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public Target[] m_Targets = new Target[0];

        public void AddMember(Transform t, float weight, float radius)
        {
            List<Target> targets = new List<Target>(m_Targets);
            Target member = new Target();
            member.target = t;
            member.weight = weight;
            member.radius = radius;
            targets.Add(member);
            m_Targets = targets.ToArray();
        }

        public void RemoveMember(Transform t)
        {
            int index = FindMember(t);
            if (index >= 0)
            {
                List<Target> targets = new List<Target>(m_Targets);
                targets.RemoveAt(index);
                m_Targets = targets.ToArray();
            }
        }

        public int FindMember(Transform t)
        {
            for (int i = 0; i < m_Targets.Length; i++)
            {
                if (m_Targets[i].target == t)
                {
                    return i;
                }
            }
            return -1;
        }

        public bool IsEmpty
        {
            // In this stub only an empty array counts as empty, whereas Cinemachine's group also
            // counts as empty when no member has a target with a weight above zero.
            get { return m_Targets.Length == 0; }
        }
    }
}
