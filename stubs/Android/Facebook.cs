// Stands in for Xamarin.Facebook.Login.Android (not served here): a login that succeeds only for the access token put on this phone.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Xamarin.Facebook.Login;

namespace Xamarin.Facebook
{
    // Stand-in only: the access token of the Facebook account signed in on this phone (null: none, the login reports an error).
    public static class FacebookAccount
    {
        public static string SignedInToken { get; set; }
    }

    public class FacebookException : Exception
    {
        public FacebookException(string message) : base(message)
        {
        }
    }

    public sealed class AccessToken : Java.Lang.Object
    {
        internal AccessToken(string token) => Token = token;

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string Token { get; }
    }

    public interface IFacebookCallback
    {
        void OnCancel();

        void OnError(FacebookException error);

        void OnSuccess(Java.Lang.Object result);
    }

    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManager();
    }

    // Hands an activity result to the callback registered for its request code.
    sealed class CallbackManager : ICallbackManager
    {
        readonly Dictionary<int, Action> _callbacks = new Dictionary<int, Action>();

        public void Register(int requestCode, Action callback) => _callbacks[requestCode] = callback;

        public bool OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            if (!_callbacks.TryGetValue(requestCode, out var callback))
            {
                return false;
            }
            callback();
            return true;
        }
    }
}

namespace Xamarin.Facebook.Login
{
    public sealed class LoginResult : Java.Lang.Object
    {
        internal LoginResult(AccessToken accessToken) => AccessToken = accessToken;

        public AccessToken AccessToken { get; }
    }

    // The login screen opens over the activity and returns its result to Activity.OnActivityResult (request code 64206),
    // which the activity hands to its callback manager.
    public sealed class LoginManager : Java.Lang.Object
    {
        internal const int RequestCode = 64206;

        public static LoginManager Instance { get; } = new LoginManager();

        public void LogOut() => AccessToken.CurrentAccessToken = null;

        internal void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
        {
            ((CallbackManager)callbackManager).Register(RequestCode, () =>
            {
                var token = FacebookAccount.SignedInToken;
                if (token == null)
                {
                    callback.OnError(new FacebookException("no Facebook account on this device"));
                    return;
                }
                AccessToken.CurrentAccessToken = new AccessToken(token);
                callback.OnSuccess(new LoginResult(AccessToken.CurrentAccessToken));
            });
        }

        internal void LogIn()
        {
            var activity = Phone.Activity;
            Phone.Post(() => activity?.DeliverResult(RequestCode, Result.Ok, null));
        }
    }
}

namespace Xamarin.Facebook.Login.Widget
{
    public class LoginButton : Android.Widget.Button
    {
        public LoginButton(Context context) : base(context)
        {
            Click += (s, e) => LoginManager.Instance.LogIn();
        }

        public void SetReadPermissions(params string[] permissions)
        {
        }

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
        {
            LoginManager.Instance.RegisterCallback(callbackManager, callback);
        }
    }
}
