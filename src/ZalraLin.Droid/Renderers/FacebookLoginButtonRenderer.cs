/*
 * Renders FacebookButton as a normal Forms button that drives a Facebook LoginButton, which is
 * never added to the view. A tap reuses the current access token if one exists, or else starts the
 * SDK login. Either way, the outcome reaches App.PostSuccessFacebookAction as a string plus an
 * error flag.
 */
using Android.Content;

using ZalraLin.Core;

using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Xamarin.Facebook.Login.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ZalraLin.Core.Controls.FacebookButton), typeof(ZalraLin.Droid.Renderers.FacebookLoginButtonRenderer))]
namespace ZalraLin.Droid.Renderers
{
    public class FacebookLoginButtonRenderer : ButtonRenderer
    {
        public FacebookLoginButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            // Setup is skipped when the renderer has no new element or is switching from an
            // earlier element.
            if (e.OldElement != null || e.NewElement == null)
            {
                return;
            }

            // Because the SDK session is logged out here, the click handler's token check only
            // finds a token obtained after this setup.
            LoginManager.Instance?.LogOut();

            LoginButton loginButton = new LoginButton(Context);
            loginButton.SetReadPermissions("public_profile", "email");

            FacebookCallback<LoginResult> facebookCallback = new FacebookCallback<LoginResult>()
            {
                HandleSuccess = (loginResult) =>
                {
                    // Success and error both call PostSuccessFacebookAction. Success passes the
                    // token with false, error passes the exception message with true, and cancel
                    // is ignored.
                    var token = loginResult.AccessToken.Token;
                    App.PostSuccessFacebookAction?.Invoke(token, false);
                },
                HandleCancel = () =>
                {
                },
                HandleError = (loginError) =>
                {
                    App.PostSuccessFacebookAction?.Invoke(loginError.Message, true);
                }
            };

            // Results arrive through MainActivity.CallbackManager, so that manager must receive
            // the activity results for these callbacks to fire.
            loginButton.RegisterCallback(MainActivity.CallbackManager, facebookCallback);

            Control.Click += (sender, ev) =>
            {
                // Custom Button Click Action
                if (AccessToken.CurrentAccessToken != null)
                {
                    App.PostSuccessFacebookAction.Invoke(AccessToken.CurrentAccessToken.Token, false);
                    return;
                }

                // With no current token, this simulates a tap on the LoginButton to start the SDK
                // login flow.
                loginButton.PerformClick();
            };
        }
    }
}
