/*
 * Collects and checks sign-up fields, then creates the account and logs in. Every setter
 * re-evaluates RegisterCommand's can-execute, which requires all five validators to pass. Changing
 * Email or ConfirmEmail clears UserAlreadyExists, so a rejected address stops blocking the command
 * once it is edited. CreateAccountAndLogin treats HTTP 300 Ambiguous as an address already taken.
 * On success it logs in, leaves guest mode, subscribes to notifications and moves on to the
 * purchase preview.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Amp.Forms.Commands;
using Amp.Forms.Navigation;
using ZalraLin.Client.Extensions;
using ZalraLin.Core.Helpers;
using ZalraLin.Core.Notifications;
using ZalraLin.Core.Extensions;
using ZalraLin.Localization;

namespace ZalraLin.Core.ViewModels
{
    public class RegisterViewModel : BaseViewModel
    {
        private string _name;
        private string _email;
        private string _confirmEmail;
        private string _password;
        private string _confirmPassword;

        private bool _userAlreadyExists;

        private AsyncCommand _registerCommand;

        public RegisterViewModel()
        {
        }

        public string Name
        {
            get => _name;
            set
            {
                SetProperty(ref _name, value);
                RegisterCommand.RaiseCanExecuteChanged();
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                // SetProperty returns true only when the value actually changed, so setting the
                // same email again keeps UserAlreadyExists as it is.
                if (SetProperty(ref _email, value))
                {
                    UserAlreadyExists = false;
                }

                RegisterCommand.RaiseCanExecuteChanged();
            }
        }

        public string ConfirmEmail
        {
            get => _confirmEmail;
            set
            {
                if (SetProperty(ref _confirmEmail, value))
                {
                    UserAlreadyExists = false;
                }

                RegisterCommand.RaiseCanExecuteChanged();
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                SetProperty(ref _password, value);
                RegisterCommand.RaiseCanExecuteChanged();
            }
        }

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                SetProperty(ref _confirmPassword, value);
                RegisterCommand.RaiseCanExecuteChanged();
            }
        }

        public bool UserAlreadyExists
        {
            get => _userAlreadyExists;
            set
            {
                SetProperty(ref _userAlreadyExists, value);
                RegisterCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The validators are exposed as Func values so callers can evaluate each field separately;
        /// RegisterCommand evaluates all of them together.
        /// </summary>
        public Func<bool> ValidateName => () => !string.IsNullOrWhiteSpace(Name);

        public Func<bool> ValidateEmail => () => !string.IsNullOrWhiteSpace(Email)
                                                 && ValidationHelper.IsValidEmail(Email)
                                                 && !UserAlreadyExists;

        public Func<bool> ValidateConfirmEmail => () => Email == ConfirmEmail;

        public Func<bool> ValidatePassword => () => !string.IsNullOrWhiteSpace(Password) && ValidationHelper.IsValidPassword(Password);

        /// <summary>
        /// Validity is checked on Password, not ConfirmPassword. Because the two must then be
        /// equal, a matching ConfirmPassword is valid as well.
        /// </summary>
        public Func<bool> ValidateConfirmPassword => () => !string.IsNullOrWhiteSpace(ConfirmPassword)
                                                           && ValidationHelper.IsValidPassword(Password)
                                                           && Password.Equals(ConfirmPassword);

        /// <summary>
        /// The can-execute chain short-circuits in order. For example, an empty Name stops the
        /// check before any email validation runs.
        /// </summary>
        public AsyncCommand RegisterCommand => _registerCommand ?? (_registerCommand = new AsyncCommand(() => CreateAccountAndLogin(Name, Password, Email).WithProgress(),
            () => ValidateName()
                  && ValidateEmail()
                  && ValidateConfirmEmail()
                  && ValidatePassword()
                  && ValidateConfirmPassword()));


        private async Task CreateAccountAndLogin(string fullName, string password, string emailAddress)
        {
            var createAccountResult = await Client.CreateAccount(fullName, password, emailAddress);
            if (await createAccountResult.CheckIsNotConnectedAndDisplayError())
            {
                return;
            }

            // Setting UserAlreadyExists makes ValidateEmail false, which disables the command
            // until Email or ConfirmEmail changes.
            if (createAccountResult.StatusCode == HttpStatusCode.Ambiguous)
            {
                UserAlreadyExists = true;
                return;
            }

            if (!createAccountResult.IsSuccessful)
            {
                await UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title);
                return;
            }

            // Login receives CacheService. If login fails after the account was created, the modal
            // is popped with no alert.
            var loginResult = await Client.Login(emailAddress, password, CacheService);
            if (!loginResult.IsSuccessful)
            {
                await NavigationHelper.PopModalAsync();
                return;
            }

            // Guest mode is switched off before the topic subscription and the navigation.
            GuestModeService.SetGuestMode(false);
            await NotificationHelper.SubscribeToTopic(null);

            await NavigationHelper.PushAsync<CouponBookPurchasePreviewViewModel, bool>(true);
        }
    }
}
