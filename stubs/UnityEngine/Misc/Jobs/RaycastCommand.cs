// Stand-in for the Unity engine's RaycastCommand: a batch of raycasts, run at once through Physics.
// Each command gets results.Length / commands.Length slots (its maxHits in Unity); command i writes up to
// maxHits hits, nearest first, from results[i * slots], and clears the slots it does not use.
using Unity.Collections;
using Unity.Jobs;

namespace UnityEngine
{
    public struct RaycastCommand
    {
        public RaycastCommand(Vector3 from, Vector3 direction, float distance = float.MaxValue, int layerMask = Physics.DefaultRaycastLayers, int maxHits = 1)
        {
            this.from = from;
            this.direction = direction;
            this.distance = distance;
            this.layerMask = layerMask;
            this.maxHits = maxHits;
        }

        public Vector3 from { get; set; }

        public Vector3 direction { get; set; }

        public float distance { get; set; }

        public int layerMask { get; set; }

        public int maxHits { get; set; }

        public static JobHandle ScheduleBatch(NativeArray<RaycastCommand> commands, NativeArray<RaycastHit> results, int minCommandsPerJob, JobHandle dependsOn = default(JobHandle))
        {
            if (commands.Length == 0) return new JobHandle();
            int stride = results.Length / commands.Length;
            for (int i = 0; i < commands.Length; i++)
            {
                RaycastCommand command = commands[i];
                int wanted = command.maxHits < stride ? command.maxHits : stride;
                RaycastHit[] hits = Physics.RaycastAll(command.from, command.direction, command.distance, command.layerMask);
                for (int j = 0; j < stride; j++)
                {
                    results[i * stride + j] = j < wanted && j < hits.Length ? hits[j] : new RaycastHit();
                }
            }
            return new JobHandle();
        }
    }
}
