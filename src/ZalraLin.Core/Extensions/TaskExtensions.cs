/*
 * Wraps tasks so a loading dialog or a view model busy flag covers only the time spent waiting.
 * Each helper first checks the task state, so a faulted task throws at once and a finished task
 * returns right away, with no UI change in either case. Otherwise the indicator is switched on
 * before awaiting and always switched off in finally, even when the task throws.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using ZalraLin.Core.ViewModels;
using ZalraLin.Localization;

namespace ZalraLin.Core.Extensions
{
    public static class TaskExtensions
    {
        public static async Task<T> WithProgress<T>(this Task<T> task)
        {
            // The inner exception is thrown, not the AggregateException, so callers catch the same
            // type that awaiting would raise.
            if (task.IsFaulted)
            {
                throw task.Exception.InnerException;
            }

            // A task that has already completed returns its result at once, so no loading dialog
            // flashes up.
            if (task.IsCompleted)
            {
                return task.Result;
            }

            UserDialogs.Instance.ShowLoading(Master.loading);

            try
            {
                return await task;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public static async Task WithBusy(this Task task, BaseViewModel vm)
        {
            if (task.IsFaulted)
            {
                throw task.Exception.InnerException;
            }

            if (task.IsCompleted)
            {
                return;
            }

            // IsBusy is set to false in finally whatever its earlier value was, so overlapping
            // calls on one view model can clear each other's flag.
            vm.IsBusy = true;

            try
            {
                await task;
            }
            finally
            {
                vm.IsBusy = false;
            }
        }

        public static async Task WithProgress(this Task task)
        {
            if (task.IsFaulted)
            {
                throw task.Exception.InnerException;
            }

            if (task.IsCompleted)
            {
                return;
            }

            // The dialog shows only for a pending task, and finally hides it whether the await
            // succeeds or throws.
            UserDialogs.Instance.ShowLoading(Master.loading);

            try
            {
                await task;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}
