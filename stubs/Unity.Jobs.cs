// Stand-in for Unity.Jobs: a scheduled job runs its Execute on this thread when it is completed.
using System;

namespace Unity.Jobs
{
    public interface IJob
    {
        void Execute();
    }

    public struct JobHandle
    {
        private Action _execute;

        internal JobHandle(Action p_execute)
        {
            _execute = p_execute;
        }

        public void Complete()
        {
            _execute?.Invoke();
            _execute = null;
        }
    }

    public static class IJobExtensions
    {
        public static JobHandle Schedule<T>(this T p_job) where T : struct, IJob => new JobHandle(p_job.Execute);
    }
}
