// Stands in for the ZalraLin backend (not to be had): accounts, sign-in (e-mail, Facebook, Apple), sessions and profile.
using System;
using System.Linq;
using System.Security.Claims;
using ZalraLin.Client.Models;
using ZalraLin.Client.Models.Requests;

namespace ZalraLin.Api
{
    public sealed partial class ApiServer
    {
        private static string Session(Account account) => Tokens.Issue("session", TimeSpan.FromDays(365), new Claim("account", account.Id));

        private void MapAccounts()
        {
            Map("POST", "GoCampingAccount/CreateAccount", c =>
            {
                var request = c.Read<CreateAccountRequest>();
                if (!IsEmail(request?.EmailAddress) || string.IsNullOrWhiteSpace(request.Password))
                {
                    return Status(400);
                }
                if (c.Data.FindByEmail(request.EmailAddress) != null)
                {
                    return Status(300);
                }
                c.Data.Add(new Account { Email = request.EmailAddress.Trim(), FullName = request.FullName, Password = request.Password });
                return Status(200);
            });

            Map("POST", "GoCampingAccount/Login", c =>
            {
                var credentials = Tokens.Read(c.Header("sc_token"), "GoCampingAccount/Login", true);
                var account = c.Data.FindByEmail(credentials?.FindFirst("UserName")?.Value);
                return account is { Disabled: false, Password: not null } && account.Password == credentials.FindFirst("Password")?.Value
                    ? Json(Session(account))
                    : Status(401);
            });

            Map("POST", "GoCampingAccount/FbLogin", c =>
            {
                if (!c.Data.Facebook.TryGetValue(c.Header("sc_fb") ?? string.Empty, out var facebook))
                {
                    return Status(401);
                }
                var account = c.Data.Accounts.FirstOrDefault(a => a.FbId == facebook.Id) ?? c.Data.FindByEmail(facebook.Email);
                if (account == null && !IsEmail(facebook.Email))
                {
                    return Json(Tokens.Issue("pending", TimeSpan.FromDays(1), new Claim("fb", facebook.Id)), 202);
                }
                account ??= c.Data.Add(new Account { Email = facebook.Email, FullName = facebook.Name });
                if (account.Disabled)
                {
                    return Status(401);
                }
                account.FbId = facebook.Id;
                return Json(Session(account));
            });

            // A pending Facebook identity (from FbLogin's 202) gets its account here; a signed-in user changes its e-mail.
            Map("POST", "GoCampingAccount/EditUserName", c =>
            {
                var fbId = Tokens.Read(c.Header("sc_auth"), "pending")?.FindFirst("fb")?.Value;
                var facebook = c.Data.Facebook.Values.FirstOrDefault(f => f.Id == fbId);
                var account = c.User;
                if (facebook == null && account == null)
                {
                    return Status(401);
                }
                var email = c.Read<string>();
                if (!IsEmail(email))
                {
                    return Status(400);
                }
                var owner = c.Data.FindByEmail(email);
                if (owner != null && owner != account)
                {
                    return Status(300);
                }
                account ??= c.Data.Add(new Account { FullName = facebook.Name, FbId = facebook.Id });
                account.Email = email.Trim();
                return Json(Session(account));
            });

            Map("POST", "GoCampingAppleSignIn/Login", c =>
            {
                var request = c.Read<AppleSignInRequest>();
                if (string.IsNullOrWhiteSpace(request?.UniqueId))
                {
                    return Status(400);
                }
                var account = c.Data.Accounts.FirstOrDefault(a => a.AppleId == request.UniqueId)
                    ?? c.Data.FindByEmail(request.Email)
                    ?? c.Data.Add(new Account { Email = request.Email ?? string.Empty, FullName = request.FullName ?? string.Empty });
                if (account.Disabled)
                {
                    return Status(401);
                }
                account.AppleId = request.UniqueId;
                return Json(Session(account));
            });

            // The same answer for every address, as the app's confirmation says; this stand-in sends no mail.
            Map("POST", "GoCampingAccount/ResetPassword", c => Status(200));

            Map("GET", "GoCampingAccount/GetProfilInformation", c =>
                c.User is { } user ? Json(new Profile { EmailAddress = user.Email, FullName = user.FullName }) : Status(401));

            Map("POST", "GoCampingAccount/EditProfil", c =>
            {
                var user = c.User;
                var request = c.Read<EditProfileRequest>();
                if (user == null || request == null)
                {
                    return Status(user == null ? 401 : 400);
                }
                if (request.DisableAccount)
                {
                    user.Disabled = true;
                    return Status(200);
                }
                var changed = false;
                if (!string.IsNullOrWhiteSpace(request.FullName) && request.FullName != user.FullName)
                {
                    user.FullName = request.FullName;
                    changed = true;
                }
                if (!string.IsNullOrWhiteSpace(request.Password) && !string.IsNullOrWhiteSpace(request.NewPassword))
                {
                    var current = ProfilePassword(request.Password, user);
                    var next = ProfilePassword(request.NewPassword, user);
                    if (current == null || next == null || current != user.Password)
                    {
                        return Status(400);
                    }
                    changed |= next != user.Password;
                    user.Password = next;
                }
                return Status(changed ? 200 : 304);
            });

            Map("POST", "GoCampingAccount/RefreshAuth", c =>
            {
                var user = c.User;
                var email = c.Read<string>();
                return user != null && (email == null || Same(email, user.Email)) ? Json(Session(user)) : Status(401);
            });
        }

        private static string ProfilePassword(string token, Account user)
        {
            var credentials = Tokens.Read(token, "GoCampingAccount/EditProfil", true);
            return credentials != null && Same(credentials.FindFirst("UserName")?.Value, user.Email) ? credentials.FindFirst("Password")?.Value : null;
        }
    }
}
