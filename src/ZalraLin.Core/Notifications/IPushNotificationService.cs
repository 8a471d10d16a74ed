/*
 * Declares subscribing to and unsubscribing from push notification topics by their name.
 */
using ZalraLin.Core.Services;

namespace ZalraLin.Core.Notifications
{
    public interface IPushNotificationService : IService
    {
        void SubscribeToTopic(string topic);

        void UnSubscribeFromTopic(string topic);
    }
}
