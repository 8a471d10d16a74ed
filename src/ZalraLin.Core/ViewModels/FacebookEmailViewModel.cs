/*
 * Sends an email address, together with the string received in OnPrepare, through
 * Client.EditUserName. The Email and UserAlreadyExists setters both re-raise CanExecuteChanged, so
 * EditUserNameCommand follows ValidateEmail. A server reply of Ambiguous marks the address as
 * taken and disables the command until the email changes. Success turns guest mode off and closes
 * the modal.
 */
namespace ZalraLin.Core.ViewModels
{
    using Amp.Forms.Commands;
    using ZalraLin.Client.Extensions;
    using ZalraLin.Core.Extensions;
    using ZalraLin.Core.Helpers;
    using ZalraLin.Localization;
    using System;
    using System.Net;
    using Amp.Forms.Navigation;
    using Acr.UserDialogs;

    /// <summary>
    /// Class FacebookEmailViewModel.
    /// Implements the <see cref="ZalraLin.Core.ViewModels.BaseViewModel{System.String}" />
    /// </summary>
    /// <seealso cref="ZalraLin.Core.ViewModels.BaseViewModel{System.String}" />
    public class FacebookEmailViewModel : BaseViewModel<string>
    {
        private string _scAuth;
        private string _email;
        private bool _userAlreadyExists;
        private AsyncCommand _editUserNameCommand;

        public FacebookEmailViewModel(){}

        public override void OnPrepare(string parameter)
        {
            this._scAuth = parameter;
        }

        public string Email
        {
            get => this._email;
            set
            {
                // Only a real change of value clears the taken flag. Typing a different address
                // undoes an earlier Ambiguous rejection, but setting the same address again does
                // not.
                if (SetProperty(ref _email, value))
                {
                    UserAlreadyExists = false;

                }

                EditUserNameCommand.RaiseCanExecuteChanged();
            }
        }

        public bool UserAlreadyExists
        {
            get => this._userAlreadyExists;
            set
            {
                SetProperty(ref _userAlreadyExists, value);
                EditUserNameCommand.RaiseCanExecuteChanged();
            }
        }

        public AsyncCommand EditUserNameCommand => this._editUserNameCommand ??
            (this._editUserNameCommand = new AsyncCommand(async () =>
            {
                var result = await Client.EditUserName(this._scAuth, Email, this.CacheService).WithProgress();

                if (await result.CheckIsNotConnectedAndDisplayError()) return;

                // HTTP 300 Ambiguous is read as the address already being in use. Setting the flag
                // makes ValidateEmail return false.
                if (result.StatusCode == HttpStatusCode.Ambiguous)
                {
                    UserAlreadyExists = true;
                    return;
                }

                if (result.IsSuccessful)
                {
                    // Guest mode is switched off before the root page check, so
                    // ChangeRootPageIfNeeded receives false here.
                    GuestModeService.SetGuestMode(false);
                    await NavigationHelper.PopModalAsync();
                    await App.ChangeRootPageIfNeeded(GuestModeService.IsGuestMode);

                    return;
                }

                // Any other failure shows the generic localized alert and leaves the modal open.
                await UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title);
            },
            () => this.ValidateEmail()));

        public Func<bool> ValidateEmail => () => !string.IsNullOrWhiteSpace(Email)
                                                 && ValidationHelper.IsValidEmail(Email)
                                                 && !UserAlreadyExists;
    }
}
