/*
 * Android IAppleSignInService that reports Apple sign-in as unavailable. The button is hidden, no
 * login check is requested, the user counts as logged out, and SignInAsync throws.
 */
using System;
using System.Threading.Tasks;
using ZalraLin.Core.Services;

namespace ZalraLin.Droid.PlatformImplementation
{
	/// <summary>
	/// Placeholder
	/// </summary>
	public class AppleSignInService : IAppleSignInService
	{
		public Task IsStillLoggedIn(Action<bool> OnCompletion)
		{
			// The callback runs synchronously, before the completed task is returned.
			OnCompletion.Invoke(false);
			return Task.CompletedTask;
		}

		public Task<bool> ShouldCheckLogin() => Task.FromResult(false);

		public bool ShouldShowAppleSignInButton() => false;

		public Task<(string userID, string email, string fullName, string identityToken)?> SignInAsync() => throw new NotSupportedException();
	}
}
