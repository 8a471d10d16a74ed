/*
 * Edits the user's name and, optionally, password for the profile passed to OnPrepare, then sends
 * the change to the server through Client. Each editable property's setter re-raises
 * CanExecuteChanged on EditProfileCommand, so the four Validate delegates run again after every
 * edit and the command stays disabled until all of them pass. When a new password is saved, the
 * view model logs in again with it. If that login fails, the app falls back to guest mode and the
 * login screen.
 */
namespace ZalraLin.Core.ViewModels
{
    using Amp.Forms.Commands;
    using Amp.Forms.Navigation;
    using ZalraLin.Client.Extensions;
    using ZalraLin.Client.Models;
    using ZalraLin.Core.Extensions;
    using ZalraLin.Core.Helpers;
    using ZalraLin.Localization;
    using System;
    using Xamarin.Forms;

    using Acr.UserDialogs;


    public class EditProfileViewModel : BaseViewModel<Profile, string>
    {
        private string _email;
        private string _name;
        private string _currentPassword;
        private string _newPassword;
        private string _confirmNewPassword;
        private AsyncCommand _editProfileCommand;

        public override void OnPrepare(Profile parameter)
        {
            // _email has no public setter, so the address copied here is the one sent with the
            // edit and with any later re-login.
            _email = parameter.EmailAddress;
            _name = parameter.FullName;
        }

        public String Name
        {
            get => _name;
            set
            {
                SetProperty(ref _name, value);
                EditProfileCommand.RaiseCanExecuteChanged();
            }
        }

        public String CurrentPassword
        {
            get => _currentPassword;
            set
            {
                SetProperty(ref _currentPassword, value);
                EditProfileCommand.RaiseCanExecuteChanged();
            }
        }

        public String NewPassword
        {
            get => _newPassword;
            set
            {
                SetProperty(ref _newPassword, value);

                EditProfileCommand.RaiseCanExecuteChanged();
            }
        }

        public String ConfirmNewPassword
        {
            get => _confirmNewPassword;
            set
            {
                SetProperty(ref _confirmNewPassword, value);
                EditProfileCommand.RaiseCanExecuteChanged();
            }
        }

        public Func<bool> ValidateName => () => !String.IsNullOrWhiteSpace(Name);

        /// <summary>
        /// The password fields work as a group: the current password is required only once either
        /// new-password field has text, so a name-only edit passes with all three fields empty.
        /// </summary>
        public Func<bool> ValidateCurrentPassword => () =>
        {
            if (String.IsNullOrWhiteSpace(NewPassword) && String.IsNullOrWhiteSpace(ConfirmNewPassword))
                return true;
            return !string.IsNullOrWhiteSpace(CurrentPassword);
        };

        /// <summary>
        /// With the other two fields empty, an empty new password passes, but a non-empty one must
        /// satisfy ValidationHelper.IsValidPassword. Once either other field has text, the new
        /// password must be present and valid.
        /// </summary>
        public Func<bool> ValidateNewPassword => () =>
        {
            if (string.IsNullOrWhiteSpace(CurrentPassword) && String.IsNullOrWhiteSpace(ConfirmNewPassword))
                return String.IsNullOrWhiteSpace(NewPassword) || ValidationHelper.IsValidPassword(NewPassword);
            return !string.IsNullOrWhiteSpace(NewPassword) && ValidationHelper.IsValidPassword(NewPassword);
        };

        public Func<bool> ValidateConfirmNewPassword => () =>
        {
            if (String.IsNullOrWhiteSpace(CurrentPassword) && String.IsNullOrWhiteSpace(NewPassword))
                return String.IsNullOrWhiteSpace(ConfirmNewPassword) || ValidationHelper.IsValidPassword(ConfirmNewPassword)
                    && ValidationHelper.IsValidPassword(ConfirmNewPassword)
                    && String.Equals(NewPassword, ConfirmNewPassword);
            // Here the confirmation must be non-empty, valid and equal to NewPassword under
            // ordinal String.Equals, so "Abc1" and "abc1" do not match.
            return !string.IsNullOrWhiteSpace(ConfirmNewPassword) && ValidationHelper.IsValidPassword(ConfirmNewPassword)
                    && String.Equals(NewPassword, ConfirmNewPassword);
        };

        /// <summary>
        /// The command is created lazily on first access, and the property setters also trigger
        /// that access. It can execute only when all four validators return true.
        /// </summary>
        public AsyncCommand EditProfileCommand => _editProfileCommand ??
            (_editProfileCommand = new AsyncCommand(async () =>
            {
                var result = await Client.EditProfile(Name, CurrentPassword, NewPassword, this._email).WithProgress();

                if (await result.CheckIsNotConnectedAndDisplayError())
                    return;

                if (result.IsSuccessful)
                {
                    //When user wants to change his password we are saving it with session cookies
                    if (!String.IsNullOrWhiteSpace(NewPassword))
                    {
                        // This logs in again with the stored email and the new password, passing
                        // CacheService, so the cached session follows the changed password.
                        var updatePasswordResult = await Client.Login(this._email, NewPassword, CacheService).WithProgress();
                        if (!updatePasswordResult.IsSuccessful)
                        {
                            //We are connecting the user to the guest bin.
                            await CacheService.ClearUserInfo();
                            // After the cached user info is cleared, these steps run in order:
                            // close this page, let the app swap its root page, open the login page
                            // modally, then switch on guest mode.
                            await NavigationHelper.PopAsync();
                            await App.ChangeRootPageIfNeeded(true, true);
                            await NavigationHelper.PushModalAsync<LoginViewModel>();
                            GuestModeService.SetGuestMode(true);
                            return;
                        }
                    }

                    // RefreshProfileMessage is sent with this view model as sender before the page
                    // closes, so subscribers can reload the profile.
                    MessagingCenter.Send(this, "RefreshProfileMessage");
                    await NavigationHelper.PopAsync();
                    return;
                }
                // NotModified is handled as nothing to save: the page closes without sending the
                // refresh message.
                if (result.StatusCode == System.Net.HttpStatusCode.NotModified)
                {

                    await NavigationHelper.PopAsync();
                    return;
                }

                // Any other failure shows the generic localized alert and keeps the page open with
                // the entered values.
                await UserDialogs.Instance.AlertAsync(Master.generic_error_message, Master.generic_error_title);
            },
            () => ValidateName() && ValidateCurrentPassword() && ValidateNewPassword() && ValidateConfirmNewPassword()));
    }
}
