/*
 * Subscribes to and unsubscribes from Firebase Cloud Messaging topics, first checking that Google
 * Play services is available on the device. When it is not, the call is skipped and only the
 * reason is logged, so callers get no error. A separate Android service listens for instance ID
 * events and only logs that a new token arrived.
 */
using Amp.Logging;
using Android.App;
using ZalraLin.Core.Notifications;
using Firebase.Iid;
using Firebase.Messaging;
using Android.Gms.Common;

namespace ZalraLin.Droid.Notifications
{
    public class PushNotificationService : IPushNotificationService
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<PushNotificationService>();

        public PushNotificationService()
        {
        }

        public void SubscribeToTopic(string topic)
        {
            // Returns silently, so the caller cannot tell that the subscription was skipped.
            if (!IsGooglePlayServicesAvailable()) return;

            FirebaseMessaging.Instance.SubscribeToTopic(topic);
        }

        public void UnSubscribeFromTopic(string topic)
        {
            if (!IsGooglePlayServicesAvailable()) return;

            FirebaseMessaging.Instance.UnsubscribeFromTopic(topic);
        }

        /// <summary>
        /// Any result other than Success counts as unavailable; the reason is logged but no
        /// resolution dialog is shown.
        /// </summary>
        private bool IsGooglePlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Application.Context);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    _logger.Info(GoogleApiAvailability.Instance.GetErrorString(resultCode));
                else
                {
                    _logger.Info("Device is not supported for FCM");
                }
                return false;
            }
            return true;
        }
    }

    [Service()]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    internal class ZalraLinInstanceIdService : FirebaseInstanceIdService
    {
        // The refreshed token is neither read nor forwarded; only a debug line is written.
        public override void OnTokenRefresh()
        {
            LoggerFactory.GetLogger<ZalraLinInstanceIdService>().Debug("New notification token received");
        }
    }
}
