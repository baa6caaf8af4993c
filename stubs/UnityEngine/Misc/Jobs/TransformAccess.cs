// Stand-in for Unity's transform jobs (UnityEngine.Jobs): TransformAccessArray holds transforms, and a
// transform job runs at once over every one that is still alive, through TransformAccess.
using System.Collections.Generic;
using Unity.Jobs;

namespace UnityEngine.Jobs
{
    public struct TransformAccess
    {
        private readonly Transform m_transform;

        internal TransformAccess(Transform transform)
        {
            m_transform = transform;
        }

        public Vector3 position { get { return m_transform.position; } set { m_transform.position = value; } }

        public Quaternion rotation { get { return m_transform.rotation; } set { m_transform.rotation = value; } }

        public Vector3 localPosition { get { return m_transform.localPosition; } set { m_transform.localPosition = value; } }

        public Quaternion localRotation { get { return m_transform.localRotation; } set { m_transform.localRotation = value; } }

        public Vector3 localScale { get { return m_transform.localScale; } set { m_transform.localScale = value; } }
    }

    public struct TransformAccessArray : System.IDisposable
    {
        private List<Transform> m_transforms;

        /// <summary>
        /// desiredJobCount is ignored. Unity uses it to split the work across jobs, but here every
        /// transform runs in one loop on the calling thread.
        /// </summary>
        public TransformAccessArray(int capacity, int desiredJobCount = -1)
        {
            m_transforms = new List<Transform>(capacity);
        }

        public TransformAccessArray(Transform[] transforms, int desiredJobCount = -1)
        {
            m_transforms = new List<Transform>(transforms);
        }

        public int length { get { return m_transforms.Count; } }

        public int capacity { get { return m_transforms.Capacity; } set { m_transforms.Capacity = value; } }

        public Transform this[int index]
        {
            get { return m_transforms[index]; }
            set { m_transforms[index] = value; }
        }

        public void SetTransforms(Transform[] transforms)
        {
            m_transforms.Clear();
            m_transforms.AddRange(transforms);
        }

        public void Add(Transform transform)
        {
            m_transforms.Add(transform);
        }

        public void Dispose()
        {
            m_transforms = null;
        }
    }

    public interface IJobParallelForTransform
    {
        void Execute(int index, TransformAccess transform);
    }

    public static class IJobParallelForTransformExtensions
    {
        // Runs the job for each index whose transform is still alive; null or destroyed ones are skipped.
        public static JobHandle Schedule<T>(this T jobData, TransformAccessArray transforms, JobHandle dependsOn = default(JobHandle)) where T : struct, IJobParallelForTransform
        {
            for (int i = 0; i < transforms.length; i++)
            {
                Transform t = transforms[i];
                if (t == null) continue;
                jobData.Execute(i, new TransformAccess(t));
            }
            return new JobHandle();
        }
    }
}
