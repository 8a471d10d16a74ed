/*
 * Backs the login screen with three sign-in routes: email and password, Apple, and Facebook. All
 * three share the same success sequence: leave guest mode, subscribe to the notification topic,
 * then change the root page. Facebook login is started from outside, through
 * App.PostSuccessFacebookAction, which the constructor sets so that LoginWithFacebook runs on the
 * main thread behind a progress indicator. Editing Email or Password clears the
 * invalid-credentials state and re-evaluates whether LoginCommand can run.
 */
using Amp.Forms.Commands;
using Acr.UserDialogs;
using ZalraLin.Client.Extensions;
using ZalraLin.Core.Extensions;
using ZalraLin.Localization;
using System;
using System.Threading.Tasks;
using ZalraLin.Core.Notifications;
using ZalraLin.Core.Services;
using System.Net;
using ZalraLin.Settings;
using Xamarin.Forms;

namespace ZalraLin.Core.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private readonly IAppleSignInService _appleSignInService;

        public LoginViewModel(IAppleSignInService appleSignInService) : base()
        {
            _appleSignInService = appleSignInService;
            // This is a plain assignment, so the handler set by the most recently built
            // LoginViewModel replaces any earlier one.
            App.PostSuccessFacebookAction = async (token, error) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await LoginWithFacebook(token, error).WithProgress();
                });
            };

            // IsProd is true only when the configured base address contains a fixed host string.
            IsProd = AppConfig.Instance.BaseAddress.Contains("www.campground-directory.example");
        }

        /// <summary>
        /// Computed on every read, so the service is asked each time the binding reads it.
        /// </summary>
        public bool ShowAppleSignInButton => _appleSignInService.ShouldShowAppleSignInButton();

        #region properties

        private bool _isProd;
        public bool IsProd
        {
            get => _isProd;
            set => SetProperty(ref _isProd, value);
        }

        private string _email;
        public string Email
        {
            get => _email;
            set
            {
                // SetProperty returns true only when the value changes, so setting the same text
                // again keeps the error visible. Can-execute is re-raised either way.
                if (SetProperty(ref _email, value))
                {
                    InvalidCredentials = false;
                }
                LoginCommand.RaiseCanExecuteChanged();
            }
        }

        private string _password;
        public string Password
        {
            get => _password;
            set
            {
                if (SetProperty(ref _password, value))
                {
                    InvalidCredentials = false;
                }
                LoginCommand.RaiseCanExecuteChanged();
            }
        }

        private bool _invalidCredentials;
        public bool InvalidCredentials
        {
            get => _invalidCredentials;
            set => SetProperty(ref _invalidCredentials, value);
        }


        private bool _notComingFromRegisterPage;
        public bool NotComingFromRegisterPage
        {
            get => _notComingFromRegisterPage;
            set => SetProperty(ref _notComingFromRegisterPage, value);
        }

        #endregion

        #region commands

        
        /// <summary>
        /// Empty or whitespace-only input counts as missing, so "   " disables LoginCommand.
        /// </summary>
        public Func<bool> ValidateEmail => () => !String.IsNullOrWhiteSpace(Email);
        public Func<bool> ValidatePassword => () => !String.IsNullOrWhiteSpace(Password);

        public AsyncCommand LoginCommand =>
            _loginCommand ?? (_loginCommand = new AsyncCommand(async () =>
            {

                // The client call receives CacheService along with the credentials.
                var result = await Client.Login(Email, Password, CacheService).WithProgress();

                if (await result.CheckIsNotConnectedAndDisplayError(true))
                {
                    return;
                }

                if (result.IsSuccessful)
                {
                    GuestModeService.SetGuestMode(false);
                    await NotificationHelper.SubscribeToTopic();
                    // GuestModeService.IsGuestMode was just set to false, so the root page is
                    // chosen for a signed-in user.
                    await App.ChangeRootPageIfNeeded(GuestModeService.IsGuestMode);
                }
                else if (result.IsUnauthorized)
                {
                    // An unauthorized result shows the inline invalid-credentials state instead of
                    // an alert, and the next change to Email or Password clears it.
                    InvalidCredentials = true;
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title);
                }
            }, () => ValidateEmail() && ValidatePassword()));
        private AsyncCommand _loginCommand;

        public AsyncCommand AppleSignInCommand =>
            _appleSignInCommand ?? (_appleSignInCommand = new AsyncCommand(async () =>
            {
                var result = await _appleSignInService.SignInAsync();
                // A null result from the Apple service is treated as a failed sign-in, and the
                // client is not called.
                if (result == null)
                {
                    await UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title);
                    return;
                }
                
                // The four tuple items are passed in the order Item2, Item1, Item4, Item3.
                var signInResult = await Client.LoginWithApple(result.Value.Item2, result.Value.Item1, result.Value.Item4, result.Value.Item3, CacheService).WithProgress();
                if (await signInResult.CheckIsNotConnectedAndDisplayError(true))
                {
                    return;
                }
                
                if (signInResult.IsSuccessful)
                {
                    GuestModeService.SetGuestMode(false);
                    await NotificationHelper.SubscribeToTopic();
                    await App.ChangeRootPageIfNeeded(GuestModeService.IsGuestMode);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title);
                }
            }));
        private AsyncCommand _appleSignInCommand;

        public AsyncCommand NavigateToResetPasswordCommand =>
            _navigateToResetPasswordCommand ?? (_navigateToResetPasswordCommand = new AsyncCommand(async () =>
            { 
                await Amp.Forms.Navigation.NavigationHelper.PushAsync<ResetPasswordViewModel>();
            }));
        private AsyncCommand _navigateToResetPasswordCommand;

        public AsyncCommand NavigateToHomeCommand =>
            _navigateToHomeCommand ?? (_navigateToHomeCommand = new AsyncCommand(async () =>
            {
                await Amp.Forms.Navigation.NavigationHelper.PopModalAsync();
            }));
        private AsyncCommand _navigateToHomeCommand;

        public AsyncCommand NavigateToRegisterCommand =>
            _navigateToRegisterCommand ?? (_navigateToRegisterCommand = new AsyncCommand(async () =>
            {
                await Amp.Forms.Navigation.NavigationHelper.PushAsync<RegisterViewModel>();

            }));
        private AsyncCommand _navigateToRegisterCommand;

        #endregion

        /// <summary>
        /// When error is true, the accessToken argument is shown as the alert text and no client
        /// call is made.
        /// </summary>
        public async Task LoginWithFacebook(string accessToken, bool error)
        {
            if (error)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.Alert(accessToken, Master.generic_error_title);
                });
                return;
            }

            var result = await Client.LoginWithFacebook(accessToken, CacheService);
            if (await result.CheckIsNotConnectedAndDisplayError(true))
            {
                return;
            }
            
            // Accepted must be tested before the general success branch, because an Accepted
            // response is also successful. Here the payload string goes to the email page instead
            // of completing the login.
            if (result.IsSuccessful && result.StatusCode == HttpStatusCode.Accepted)     //show email page
            {
                await Amp.Forms.Navigation.NavigationHelper.PushAsync<FacebookEmailViewModel, string>(result.Payload);
            }
            else if (result.IsSuccessful)   //logged on account
            {
                GuestModeService.SetGuestMode(false);
                await NotificationHelper.SubscribeToTopic();
                await App.ChangeRootPageIfNeeded(GuestModeService.IsGuestMode);
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.Alert(Master.generic_error_message, Master.generic_error_title);
                });
             }

        }



    }
}
