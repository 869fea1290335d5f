using System;
using System.Threading;
using System.Threading.Tasks;

namespace SOLVATIA.Mobile.Helpers
{
    /// <summary>
    /// Runs asynchronous code from synchronous code. The work is started on the thread pool, so
    /// waiting for it does not deadlock on the caller's synchronization context.
    /// </summary>
    public static class AsyncHelper
    {
        private static readonly TaskFactory TaskFactory = new TaskFactory(
            CancellationToken.None,
            TaskCreationOptions.None,
            TaskContinuationOptions.None,
            TaskScheduler.Default);

        /// <summary>
        /// Blocks until the task completes and returns its result; an exception is rethrown as is,
        /// not wrapped in an AggregateException.
        /// </summary>
        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            return TaskFactory
                .StartNew(func)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }
    }
}
