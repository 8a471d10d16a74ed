/*
 * Holds the current token and its expiry, which is read from the token itself when it is stored.
 */
using System;
using System.IdentityModel.Tokens.Jwt;

namespace ZalraLin.Client.Security
{
    public interface IJwtStorage
    {
        string Token { get; }

        DateTime ExpiresAt { get; }

        bool IsValid { get; }

        void Store(string token);
    }

    public class JwtStorage : IJwtStorage
    {
        public string Token { get; private set; }

        public DateTime ExpiresAt { get; private set; }

        /// <summary>
        /// Reports expiry 30 seconds early, so a token with 20 seconds left already reads as
        /// invalid.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(Token) && ExpiresAt > DateTime.UtcNow.AddSeconds(30);

        public void Store(string token)
        {
            Token = token;
            // A null or empty token sets the expiry to DateTime.MinValue, which makes IsValid
            // false.
            ExpiresAt = string.IsNullOrEmpty(token) ? DateTime.MinValue : new JwtSecurityTokenHandler().ReadJwtToken(token).ValidTo;
        }
    }
}
