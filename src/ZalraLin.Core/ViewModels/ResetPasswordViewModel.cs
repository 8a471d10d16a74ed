/*
 * Sends a password reset request for the entered email. The command is enabled only while
 * ValidationHelper accepts Email, and this is re-checked on each change. The request carries
 * AppConfig's base address. On success the page is popped before the confirmation alert; on
 * failure the result's exception and message are logged and a generic alert is shown.
 */
using System;
using Acr.UserDialogs;
using Amp.Forms.Commands;
using Amp.Forms.Navigation;
using ZalraLin.Client.Extensions;
using ZalraLin.Core.Extensions;
using ZalraLin.Core.Helpers;
using ZalraLin.Localization;
using ZalraLin.Settings;

namespace ZalraLin.Core.ViewModels
{
    public class ResetPasswordViewModel : BaseViewModel
    {
        private string _email;
        private AsyncCommand _resetPasswordCommand;

        public string Email
        {
            get => _email;
            set
            {
                SetProperty(ref _email, value);
                ResetPasswordCommand.RaiseCanExecuteChanged();
            }
        }

        public Func<bool> ValidateEmail => () => ValidationHelper.IsValidEmail(Email);

        public AsyncCommand ResetPasswordCommand => _resetPasswordCommand ?? (_resetPasswordCommand = new AsyncCommand(async () =>
        {
            var result = await Client.ResetPassword(Email, AppConfig.Instance.BaseAddress)
                .WithProgress();

            if (await result.CheckIsNotConnectedAndDisplayError())
            {
                return;
            }

            if (result.IsSuccessful)
            {
                // The pop is awaited first, so the confirmation appears only after this page has
                // been removed.
                await NavigationHelper.PopAsync();
                await UserDialogs.Instance.AlertAsync(Master.forgotten_password_confirmation_message, Master.forgotten_password_confirmation_title);
            }
            else
            {
                Logger.Error(result.Exception, result.ErrorMessage);

                await UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title);
            }

        }, () => ValidateEmail()));
    }
}
