/*
 * Builds signed bearer tokens that carry a user name and password for two API endpoints. Each
 * public method passes its own endpoint audience to Generate. Generate issues a token that is
 * valid from now for ten minutes.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using ZalraLin.Client.Models.Requests;

namespace ZalraLin.Client.Helpers
{
    // Credentials travel as short-lived HS256 tokens signed with the key the app shares with the API.
    public static class JwtHelper
    {
        private const string Issuer = "ZalraLin.App";
        private static readonly SymmetricSecurityKey Key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes("ZalraLin app credentials signing key (HS256)"));

        public static string GenerateToken(LoginRequest request)
        {
            return Generate("GoCampingAccount/Login", request.UserName, request.Password);
        }

        public static string GenerateTokenProfile(EditProfileTokenRequest request)
        {
            return Generate("GoCampingAccount/EditProfil", request.UserName, request.Password);
        }

        /// <summary>
        /// A null name or password becomes an empty claim value, so every token holds both claims.
        /// Not-before and expiry are read from two separate UtcNow calls, so the window is about
        /// ten minutes. The token is signed with the shared key using HMAC-SHA256.
        /// </summary>
        private static string Generate(string audience, string userName, string password)
        {
            var token = new JwtSecurityToken(Issuer, audience,
                new[] { new Claim("UserName", userName ?? string.Empty), new Claim("Password", password ?? string.Empty) },
                DateTime.UtcNow, DateTime.UtcNow.AddMinutes(10), new SigningCredentials(Key, SecurityAlgorithms.HmacSha256));

            return new JwtSecurityTokenHandler().WriteToken(token);
        }
    }
}
