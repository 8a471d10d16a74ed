/*
 * Subscribes the device to a push topic through the container's push service, falling back to the
 * language news topic when no topic is given.
 */
using System.Globalization;
using System.Threading.Tasks;
using Amp.Forms.Ioc;

namespace ZalraLin.Core.Notifications
{
    public static class NotificationHelper
    {
        // Everyone gets the news of their language: "news_fr" or "news_en".
        private static string DefaultTopic => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "fr" ? "news_fr" : "news_en";

        public static Task SubscribeToTopic(string topic = null)
        {
            AppContainer.Resolve<IPushNotificationService>().SubscribeToTopic(topic ?? DefaultTopic);
            // The subscription call itself is synchronous; the completed task only lets callers
            // await it.
            return Task.CompletedTask;
        }
    }
}
