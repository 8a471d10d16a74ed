// Stands in for Xamarin.Firebase.Messaging and Xamarin.Firebase.Iid (not served here): topic subscriptions are recorded on the phone; no message arrives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Firebase.Messaging
{
    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        static readonly Regex TopicName = new Regex("^[a-zA-Z0-9-_.~%]{1,900}$");

        readonly HashSet<string> _topics = new HashSet<string>();

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public IReadOnlyCollection<string> Topics
        {
            get
            {
                lock (_topics)
                {
                    return _topics.OrderBy(t => t, StringComparer.Ordinal).ToArray();
                }
            }
        }

        /// <summary>
        /// Returns nothing and completes at once, while the real call returns a task that finishes
        /// once the messaging server has registered the subscription.
        /// </summary>
        public void SubscribeToTopic(string topic)
        {
            lock (_topics)
            {
                _topics.Add(Checked(topic));
            }
        }

        public void UnsubscribeFromTopic(string topic)
        {
            lock (_topics)
            {
                _topics.Remove(Checked(topic));
            }
        }

        static string Checked(string topic)
        {
            return topic != null && TopicName.IsMatch(topic) ? topic : throw new ArgumentException($"Invalid topic name: {topic} does not match the allowed format [a-zA-Z0-9-_.~%]{{1,900}}.");
        }
    }
}

namespace Firebase.Iid
{
    public abstract class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }
}
