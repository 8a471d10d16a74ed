using System.Text.RegularExpressions;

namespace ZalraLin.Core.Helpers
{
    public static class ValidationHelper
    {
        private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static bool IsValidEmail(string email) => !string.IsNullOrEmpty(email) && EmailRegex.IsMatch(email);

        // The texts ask for "at least 6 characters".
        public static bool IsValidPassword(string password) => password != null && password.Length >= 6;
    }
}
