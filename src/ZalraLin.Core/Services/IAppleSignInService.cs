/*
 * Declares Apple sign-in checks and a sign-in yielding the user's id, email, full name and
 * identity token, or no value.
 */
using System;
using System.Threading.Tasks;

namespace ZalraLin.Core.Services
{
    public interface IAppleSignInService : IService
    {
        Task IsStillLoggedIn(Action<bool> OnCompletion);

        Task<bool> ShouldCheckLogin();

        bool ShouldShowAppleSignInButton();

        Task<(string userID, string email, string fullName, string identityToken)?> SignInAsync();
    }
}
