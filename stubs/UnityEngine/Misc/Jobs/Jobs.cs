// Stand-in for Unity's job system (Unity.Jobs): jobs run at once, on the calling thread, when scheduled,
// so every JobHandle is already complete.
namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    public struct JobHandle
    {
        public void Complete() { }

        public static JobHandle CombineDependencies(JobHandle job0, JobHandle job1) { return new JobHandle(); }

        public static JobHandle CombineDependencies(JobHandle job0, JobHandle job1, JobHandle job2) { return new JobHandle(); }
    }

    public static class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default(JobHandle)) where T : struct, IJobParallelFor
        {
            Run(jobData, arrayLength);
            return new JobHandle();
        }

        public static void Run<T>(this T jobData, int arrayLength) where T : struct, IJobParallelFor
        {
            for (int i = 0; i < arrayLength; i++) jobData.Execute(i);
        }
    }
}

namespace Unity.Jobs.LowLevel.Unsafe
{
    // Low-level job settings; nothing here is needed, as jobs run on the calling thread.
    public static class JobsUtility
    {
    }
}
