// Stands in for Xamarin.Forms (not served here): Device, MessagingCenter and the registration attributes the Android head uses.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

[assembly: InternalsVisibleTo("Mono.Android")]

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        /// <summary>
        /// Fixed to Android in this stub; in Xamarin.Forms this reports the platform the app is
        /// actually running on.
        /// </summary>
        public static string RuntimePlatform => Android;

        // Installed by the device: its main-thread loop and URI opener. Without it, actions run inline and URIs go nowhere.
        public static IPlatformServices PlatformServices { get; set; }

        /// <summary>
        /// Unlike Xamarin.Forms, where reading PlatformServices before Forms.Init throws
        /// InvalidOperationException, this stub's members quietly fall back when it is null:
        /// IsInvokeRequired is false and OpenUri does nothing.
        /// </summary>
        public static bool IsInvokeRequired => PlatformServices?.IsInvokeRequired ?? false;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (PlatformServices == null)
            {
                action();
            }
            else
            {
                PlatformServices.BeginInvokeOnMainThread(action);
            }
        }

        public static void OpenUri(Uri uri) => PlatformServices?.OpenUriAction(uri);
    }

    public static class MessagingCenter
    {
        sealed class Subscription
        {
            /// <summary>
            /// This stub holds the subscriber by a strong reference, so one that never unsubscribes
            /// stays alive until Clear; Xamarin.Forms keeps subscribers through weak references.
            /// </summary>
            public object Subscriber;
            public object Source;
            public Action<object, object> Callback;
        }

        static readonly Dictionary<(string, Type, Type), List<Subscription>> Subscriptions = new Dictionary<(string, Type, Type), List<Subscription>>();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            // Xamarin.Forms throws ArgumentNullException for a null sender; this stub does no such
            // check and delivers it to subscriptions without a source.
            Deliver((message, typeof(TSender), typeof(TArgs)), sender, args);
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            Deliver((message, typeof(TSender), null), sender, null);
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null)
            where TSender : class
        {
            Add((message, typeof(TSender), typeof(TArgs)), subscriber, source, (s, a) => callback((TSender)s, (TArgs)a));
        }

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            Add((message, typeof(TSender), null), subscriber, source, (s, a) => callback((TSender)s));
        }

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        {
            Remove((message, typeof(TSender), typeof(TArgs)), subscriber);
        }

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            Remove((message, typeof(TSender), null), subscriber);
        }

        // The subscriptions end with the app's process (the device stand-in's Phone.Stop).
        internal static void Clear()
        {
            lock (Subscriptions)
            {
                Subscriptions.Clear();
            }
        }

        static void Add((string, Type, Type) key, object subscriber, object source, Action<object, object> callback)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException(nameof(subscriber));
            }
            lock (Subscriptions)
            {
                if (!Subscriptions.TryGetValue(key, out var list))
                {
                    Subscriptions[key] = list = new List<Subscription>();
                }
                list.Add(new Subscription { Subscriber = subscriber, Source = source, Callback = callback });
            }
        }

        static void Remove((string, Type, Type) key, object subscriber)
        {
            lock (Subscriptions)
            {
                if (Subscriptions.TryGetValue(key, out var list))
                {
                    list.RemoveAll(s => s.Subscriber == subscriber);
                }
            }
        }

        static void Deliver((string, Type, Type) key, object sender, object args)
        {
            Subscription[] targets;
            lock (Subscriptions)
            {
                if (!Subscriptions.TryGetValue(key, out var list))
                {
                    return;
                }
                targets = list.ToArray();
            }
            foreach (var subscription in targets)
            {
                var stillSubscribed = false;
                lock (Subscriptions)
                {
                    stillSubscribed = Subscriptions[key].Contains(subscription);
                }
                if (stillSubscribed && (subscription.Source == null || subscription.Source == sender))
                {
                    subscription.Callback(sender, args);
                }
            }
        }
    }

    public abstract class HandlerAttribute : Attribute
    {
        protected HandlerAttribute(Type handler, Type target)
        {
            HandlerType = handler;
            TargetType = target;
        }

        public Type HandlerType { get; }
        public Type TargetType { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportEffectAttribute : Attribute
    {
        public ExportEffectAttribute(Type effectType, string uniqueName)
        {
            Type = effectType;
            Id = uniqueName;
        }

        public Type Type { get; }
        public string Id { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResolutionGroupNameAttribute : Attribute
    {
        public ResolutionGroupNameAttribute(string name) => ShortName = name;

        public string ShortName { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class ParameterAttribute : Attribute
    {
        public ParameterAttribute(string name) => Name = name;

        public string Name { get; }
    }
}
