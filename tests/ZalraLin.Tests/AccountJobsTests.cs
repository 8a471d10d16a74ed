using System;
using System.Linq;
using Acr.UserDialogs;
using Xamarin.Facebook;
using Xamarin.Forms;
using Xunit;
using ZalraLin.Core.Controls;
using ZalraLin.Core.Pages;
using ZalraLin.Core.ViewModels;
using ZalraLin.Localization;
using ZalraLin.Tests.Support;

namespace ZalraLin.Tests
{
    // What the account pages have in common: their validating entries, the guest and signed-in roots.
    public abstract class AccountJobs : IClassFixture<AppDriver>
    {
        /// <summary>
        /// xUnit creates one AppDriver for each test class through IClassFixture, so all tests in a
        /// class share the same driver.
        /// </summary>
        protected readonly AppDriver _app;

        protected AccountJobs(AppDriver app) => _app = app;

        /// <summary>
        /// The text goes into the Entry that _app.One finds inside the named ValidatingEntry, not
        /// into the wrapper itself.
        /// </summary>
        protected void Type(Page page, string entryName, string text) => _app.Type(_app.One<Entry>(_app.Find<ValidatingEntry>(page, entryName)), text);

        // The error shown under an entry, or null when none shows.
        protected string Error(Page page, string entryName) => _app.Run(() =>
        {
            var entry = _app.Find<ValidatingEntry>(page, entryName);
            return entry.FindByName<StackLayout>("errorStackLayout").IsVisible ? entry.FindByName<Label>("errorLabel").Text : null;
        });

        protected bool Enabled(Button button) => _app.Run(() => button.IsEnabled);

        // Signed in, the root page has the My coupons tab and the login is closed; a guest's root page has no such tab.
        protected void WaitSignedIn() => _app.Wait(() => HasMyCoupons() && _app.TopPage() is HomePage);

        /// <summary>
        /// Root() != null keeps a guest wait from passing before any root page exists, because with
        /// no root HasMyCoupons is already false.
        /// </summary>
        protected void WaitGuest() => _app.Wait(() => _app.Root() != null && !HasMyCoupons());

        /// <summary>
        /// Any root that is not a RootPage gives false. So does a RootPage with no MyCouponsPage
        /// among its children.
        /// </summary>
        private bool HasMyCoupons() => _app.Root() is RootPage root && root.Children.OfType<MyCouponsPage>().Any();

        protected ProfilePage OpenProfile()
        {
            _app.TapProfile();
            return _app.Top<ProfilePage>();
        }

        // Waits until the profile shows the value under the title.
        protected void WaitShown(ProfilePage profile, string title, string value)
        {
            // The label is found once and only its Value is polled, so a LabelWithTitle that
            // replaced it later would not be seen.
            var label = _app.One<LabelWithTitle>(profile, l => l.Title == title);
            _app.Wait(() => label.Value == value);
        }

        protected void LogIn(LoginPage login, string email, string password)
        {
            // No button is tapped here. After these two calls the tests only wait for an error or
            // a sign-in, so they expect the login page to send the credentials once both fields
            // are filled.
            Type(login, "EmailEntry", email);
            Type(login, "PasswordEntry", password);
        }
    }

    public class LoginTests : AccountJobs
    {
        public LoginTests(AppDriver app) : base(app) { }

        [Fact]
        public void Login_needs_both_fields_refuses_a_wrong_password_closes_as_guest_and_signs_in()
        {
            _app.Start();
            _app.TapProfile();
            var login = _app.Top<LoginPage>();
            var loginButton = _app.Button(login, Master.login_login);
            // Login stays disabled with both fields empty, and still with only the email filled.
            Assert.False(Enabled(loginButton));
            Type(login, "EmailEntry", "camper@zalralin.test");
            Assert.False(Enabled(loginButton));

            Type(login, "PasswordEntry", "Camper2025!");
            _app.Wait(() => Error(login, "EmailEntry") == Master.login_error_invalid_credentials);
            Assert.True(Enabled(loginButton));

            // Continuing as a guest leaves HomePage on top and a root with no My coupons tab.
            _app.Tap(_app.Button(login, Master.login_guest));
            _app.Top<HomePage>();
            WaitGuest();

            // Camper2026! is the password this account accepts, as the other tests show.
            _app.SignIn("camper@zalralin.test", "Camper2026!");
        }
    }

    public class RegisterTests : AccountJobs
    {
        public RegisterTests(AppDriver app) : base(app) { }

        [Fact]
        public void Register_refuses_mismatches_and_a_used_email_then_signs_in_and_shows_the_purchase_preview()
        {
            _app.Start();
            _app.TapProfile();
            // The register page is reached from the login page's not-registered button.
            _app.Tap(_app.Button(_app.Top<LoginPage>(), Master.login_not_registered));
            var register = _app.Top<RegisterPage>();
            var registerButton = _app.Button(register, Master.register_register);
            Type(register, "NameEntry", "Rita Register");
            Type(register, "EmailEntry", "carl@zalralin.test");
            // The confirm email differs in its ending and the confirm password in one digit, so
            // each confirm entry shows its own mismatch error.
            Type(register, "ConfirmEmailEntry", "carl@zalralin.tst");
            Type(register, "PasswordEntry", "Rita2026!");
            Type(register, "ConfirmPasswordEntry", "Rita2025!");
            Assert.Equal(Master.register_error_confirm_email, Error(register, "ConfirmEmailEntry"));
            Assert.Equal(Master.register_error_confirm_password, Error(register, "ConfirmPasswordEntry"));
            Assert.False(Enabled(registerButton));

            Type(register, "EmailEntry", "Camper@zalralin.test");
            Type(register, "ConfirmEmailEntry", "Camper@zalralin.test");
            Type(register, "ConfirmPasswordEntry", "Rita2026!");
            _app.Wait(() => Error(register, "EmailEntry") == Master.register_error_user_exists);
            Assert.False(Enabled(registerButton));

            // With a fresh address and matching confirmations, register succeeds. It opens the
            // purchase preview, and the server's account holds the typed full name.
            Type(register, "EmailEntry", "rita@zalralin.test");
            Type(register, "ConfirmEmailEntry", "rita@zalralin.test");
            _app.Tap(registerButton);
            var preview = _app.Top<CouponBookPurchasePreviewPage>();
            Assert.Equal("Rita Register", _app.Api.Server.Data.FindByEmail("rita@zalralin.test").FullName);

            // Declining the preview leaves the new user signed in.
            _app.Tap(_app.Button(preview, Master.couponbookpreviewpurchase_nothanks));
            WaitSignedIn();
        }
    }

    public class ResetPasswordTests : AccountJobs
    {
        public ResetPasswordTests(AppDriver app) : base(app) { }

        [Fact]
        public void Reset_password_checks_the_email_then_confirms_for_any_address_and_goes_back_to_login()
        {
            _app.Start();
            _app.TapProfile();
            _app.Tap(_app.Button(_app.Top<LoginPage>(), Master.login_forgot_password));
            var reset = _app.Top<ResetPasswordPage>();
            var resetButton = _app.Button(reset, Master.resetpassword_reset);
            Assert.False(Enabled(resetButton));

            // An address with no @ gives the login email-format error. Reset stays disabled and no
            // alert is raised.
            Type(reset, "EmailEntry", "camper.zalralin.test");
            Assert.Equal(Master.login_error_email, Error(reset, "EmailEntry"));
            Assert.False(Enabled(resetButton));
            Assert.Null(_app.LastAlert);

            // A well-formed address is sent with no tap on reset, even one with no account. The
            // page returns to login and the confirmation alert follows, so the alert is only
            // awaited after LoginPage is on top.
            Type(reset, "EmailEntry", "nobody@zalralin.test");
            _app.Top<LoginPage>();
            _app.Wait(() => _app.LastAlert?.Title == Master.forgotten_password_confirmation_title);
        }
    }

    public class FacebookLoginTests : AccountJobs
    {
        public FacebookLoginTests(AppDriver app) : base(app) { }

        [Fact]
        public void Facebook_signs_in_a_known_identity_and_asks_the_email_of_one_without_refusing_a_used_one()
        {
            // FacebookAccount.SignedInToken is static. The finally block clears it so no later
            // test starts with a Facebook identity still set.
            try
            {
                _app.Start();
                _app.TapProfile();
                // The fiona token maps to a known identity, which signs in directly and shows its
                // name on the profile.
                FacebookFrom(_app.Top<LoginPage>(), "fb-token-fiona");
                WaitSignedIn();
                WaitShown(OpenProfile(), Master.profile_name, "Fiona Facebook");

                _app.Tap(_app.Button(_app.Top<ProfilePage>(), Master.profile_logout));
                // The noemail token's identity comes with no email, so the app asks for one on
                // FacebookEmailPage before signing in.
                FacebookFrom(_app.Top<LoginPage>(), "fb-token-noemail");
                var emailPage = _app.Top<FacebookEmailPage>();
                // Fiona's address is already used, so the page shows the user-exists error and
                // keeps its register button disabled.
                Type(emailPage, "EmailEntry", "fiona@zalralin.test");
                _app.Wait(() => Error(emailPage, "EmailEntry") == Master.facebookemail_error_user_exists);
                Assert.False(Enabled(_app.Button(emailPage, Master.facebookemail_register)));

                // An unused address signs in with no tap on register, and the profile then shows
                // that email.
                Type(emailPage, "EmailEntry", "noah@zalralin.test");
                WaitSignedIn();
                WaitShown(OpenProfile(), Master.profile_email, "noah@zalralin.test");
            }
            finally
            {
                FacebookAccount.SignedInToken = null;
            }
        }

        private void FacebookFrom(LoginPage login, string token)
        {
            // The token is set before the tap so that the Facebook button reads this identity.
            FacebookAccount.SignedInToken = token;
            _app.Tap(_app.One<FacebookButton>(login));
        }
    }

    public class ProfileTests : AccountJobs
    {
        public ProfileTests(AppDriver app) : base(app) { }

        [Fact]
        public void Profile_shows_the_book_owner_refreshes_logs_out_and_a_disabled_account_cannot_log_in_again()
        {
            var data = _app.Api.Server.Data;
            // Every write to the server's data in these tests is done inside a lock on that data
            // object.
            lock (data)
            {
                // A campaign other than the phone's year, so the year shown is the server's.
                data.Campaign = (DateTime.Now.Year + 1).ToString();
                // Setting the owner's book to the current season makes the profile show the
                // purchased banner and hide the buy button.
                data.FindByEmail("owner@zalralin.test").BookSeason = data.Season;
            }
            _app.Start();
            _app.SignIn("owner@zalralin.test", "Owner2026!");
            var profile = OpenProfile();
            WaitShown(profile, Master.profile_email, "owner@zalralin.test");
            WaitShown(profile, Master.profile_name, "Olivia Owner");
            var campaign = string.Format(Master.book_purchased, data.Campaign);
            var banner = _app.One<Label>(profile, l => l.Text == campaign);
            // The banner is shown or hidden through the label's parent view, not the label itself.
            _app.Wait(() => ((View)banner.Parent).IsVisible);
            var buy = _app.Button(profile, Master.profile_buy_coupons);
            Assert.False(_app.Run(() => buy.IsVisible));

            lock (data)
            {
                // The name changes on the server only, so the profile can show it only after the
                // pull-to-refresh fetches it again.
                data.FindByEmail("owner@zalralin.test").FullName = "Olivia Owner-Smith";
            }
            _app.PullToRefresh(_app.One<ListView>(profile));
            WaitShown(profile, Master.profile_name, "Olivia Owner-Smith");

            _app.Tap(_app.Button(profile, Master.profile_logout));
            var login = _app.Top<LoginPage>();
            WaitGuest();
            LogIn(login, "owner@zalralin.test", "Owner2026!");
            WaitSignedIn();

            // With the first confirmation answered no, the account is kept and ProfilePage stays
            // on top.
            UserDialogs.Instance.ConfirmAnswer = false;
            _app.Tap(_app.Button(OpenProfile(), Master.profile_disable_account));
            _app.Wait(() => UserDialogs.Instance.Shown.Any(d => d.Kind == "Confirm"));
            Assert.IsType<ProfilePage>(_app.TopPage());
            UserDialogs.Instance.ConfirmAnswer = true;
            // Answering yes disables the account and logs out. Logging in again with the same
            // password is then refused with the invalid-credentials error.
            _app.Tap(_app.Button(_app.Top<ProfilePage>(), Master.profile_disable_account));
            login = _app.Top<LoginPage>();
            WaitGuest();
            LogIn(login, "owner@zalralin.test", "Owner2026!");
            _app.Wait(() => Error(login, "EmailEntry") == Master.login_error_invalid_credentials);
        }
    }

    public class EditProfileTests : AccountJobs
    {
        public EditProfileTests(AppDriver app) : base(app) { }

        [Fact]
        public void Edit_profile_renames_refuses_mismatched_passwords_and_changes_the_password()
        {
            _app.Start();
            _app.SignIn("camper@zalralin.test", "Camper2026!");
            var edit = OpenEditProfile(OpenProfile());
            // Saving a new name returns to the profile, which shows that name.
            Type(edit, "NameEntry", "Carl C. Camper");
            _app.Tap(_app.Button(edit, Master.editprofile_save));
            WaitShown(_app.Top<ProfilePage>(), Master.profile_name, "Carl C. Camper");

            edit = OpenEditProfile(_app.Top<ProfilePage>());
            var save = _app.Button(edit, Master.editprofile_save);
            Type(edit, "CurrentPasswordEntry", "Camper2026!");
            Type(edit, "NewPasswordEntry", "Carl2027!");
            // A new password without its confirmation keeps save disabled.
            Assert.False(Enabled(save));
            // The confirmation swaps two digits, so it mismatches and save stays disabled.
            Type(edit, "ConfirmNewPasswordEntry", "Carl2072!");
            Assert.Equal(Master.editprofile_error_confirm_new_password, Error(edit, "ConfirmNewPasswordEntry"));
            Assert.False(Enabled(save));
            // No save tap follows. The profile is expected on top next, and the logins below show
            // the change took effect: the old password is refused and Carl2027! signs in.
            Type(edit, "ConfirmNewPasswordEntry", "Carl2027!");
            var profile = _app.Top<ProfilePage>();

            _app.Tap(_app.Button(profile, Master.profile_logout));
            var login = _app.Top<LoginPage>();
            LogIn(login, "camper@zalralin.test", "Camper2026!");
            _app.Wait(() => Error(login, "EmailEntry") == Master.login_error_invalid_credentials);
            LogIn(login, "camper@zalralin.test", "Carl2027!");
            WaitSignedIn();
        }

        private EditProfilePage OpenEditProfile(ProfilePage profile)
        {
            _app.Tap(_app.Button(profile, Master.profile_edit));
            return _app.Top<EditProfilePage>();
        }
    }

    public class CouponGuideTests : AccountJobs
    {
        public CouponGuideTests(AppDriver app) : base(app) { }

        [Fact]
        public void The_coupon_guide_opens_from_a_book_owners_profile_shows_its_html_and_closes()
        {
            var guide = _app.Api.Server.Data.Guide;
            _app.Start();
            _app.SignIn("owner@zalralin.test", "Owner2026!");
            _app.Tap(_app.Button(OpenProfile(), guide.Title));
            var page = _app.Top<CouponGuidePage>();
            // The page title and the web view's HTML both come straight from the guide data the
            // server holds.
            Assert.Equal(guide.Title, _app.Run(() => page.Title));
            Assert.Equal(guide.Description, _app.Run(() => ((HtmlWebViewSource)_app.Find<WebView>(page, "webView").Source).Html));

            // The page's single toolbar item closes it and returns to the profile.
            _app.Tap(_app.Run(() => page.ToolbarItems.Single()));
            _app.Top<ProfilePage>();
        }
    }

    public class EditProfileRulesTests
    {
        /// <summary>
        /// Whitespace counts as no name. A new password needs the current one, and the current one
        /// alone is refused. Carl7 has only five characters, so it is too short even when entered
        /// twice.
        /// </summary>
        [Theory]
        [InlineData("Carl", null, null, null, true)]
        [InlineData(" ", null, null, null, false)]
        [InlineData("Carl", null, "Carl2027!", "Carl2027!", false)]
        [InlineData("Carl", "Camper2026!", null, null, false)]
        [InlineData("Carl", "Camper2026!", "Carl7", "Carl7", false)]
        [InlineData("Carl", "Camper2026!", "Carl2027!", "Carl2027!", true)]
        public void Save_needs_a_name_and_for_a_new_password_the_current_one_and_six_characters_twice(string name, string current, string next, string confirm, bool canSave)
        {
            CoreApp.Start();
            var editProfile = new EditProfileViewModel { Name = name, CurrentPassword = current, NewPassword = next, ConfirmNewPassword = confirm };
            // CanExecute is read right after the properties are set, so the rule is checked
            // without any page.
            Assert.Equal(canSave, editProfile.EditProfileCommand.CanExecute(null));
        }
    }
}
