/*
 * Converts an observable's error into a logged event followed by a normal completion, so
 * subscribers never receive OnError.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Amp.Logging;

namespace ZalraLin.Core.Extensions
{
    public static class ObservableExtensions
    {
        public static IObservable<T> LogException<T>(this IObservable<T> source, ILogger logger)
        {
            // Materialize turns the error into a notification value, which can then be swapped out
            // before Dematerialize turns it back into a signal.
            return source.Materialize()
                         .Select(notification =>
                         {
                             if (notification.Kind == System.Reactive.NotificationKind.OnError)
                             {
                                 logger.Error(notification.Exception, string.Empty);
                                 // The error is replaced by a default(T) value, such as null or 0.
                                 // The completion that Materialize sends next then ends the
                                 // sequence normally.
                                 return Notification.CreateOnNext(default(T));
                             }
                             return notification;
                         })
                         .Dematerialize();
        }
    }
}
