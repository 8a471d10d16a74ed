/*
 * Helpers for tolerating missing or failing values. Safe turns a null sequence into an empty one,
 * and it awaits a task while logging its exception instead of rethrowing it. FireAndForget
 * attaches a continuation that logs a faulted task without waiting on it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Amp.Logging;

// Placed in System and System.Threading.Tasks so that every caller finds them through the usings it already has.
namespace System
{
    public static class AmpSafeExtensions
    {
        public static IEnumerable<T> Safe<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        public static async Task Safe(this Task task)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                LoggerFactory.GetLogger("Safe").Error(ex, "Task failed");
            }
        }
    }
}

namespace System.Threading.Tasks
{
    public static class AmpFireAndForgetExtensions
    {
        public static void FireAndForget(this Task task)
        {
            // A null task is ignored. Only a fault triggers the log entry, not cancellation.
            task?.ContinueWith(t => LoggerFactory.GetLogger("FireAndForget").Error(t.Exception?.GetBaseException(), "Task failed"),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
