/*
 * Request bodies the client sends, each a plain property bag. LoginRequest and
 * EditProfileTokenRequest have the same two fields. JwtHelper turns them into tokens for the login
 * audience and the profile-edit audience.
 */
namespace ZalraLin.Client.Models.Requests
{
    public class CreateAccountRequest
    {
        public string FullName { get; set; }
        public string Password { get; set; }
        public string EmailAddress { get; set; }
    }

    public class LoginRequest
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class EditProfileTokenRequest
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class EditProfileRequest
    {
        public string FullName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// The current password, the new password and the DisableAccount flag all travel in this
        /// one body.
        /// </summary>
        public string NewPassword { get; set; }
        public string EmailAddress { get; set; }
        public bool DisableAccount { get; set; }
    }

    public class AppleSignInRequest
    {
        public string FullName { get; set; }
        public string Email { get; set; }
        public string Token { get; set; }
        public string UniqueId { get; set; }
    }

    public class DownloadCouponRequest
    {
        public string UserEmail { get; set; }
        /// <summary>
        /// A single request can name several coupon ids for one email.
        /// </summary>
        public string[] CouponIds { get; set; }
    }

    public class SearchRequestInfo
    {
        public string Query { get; set; }
        public string FieldType { get; set; }
    }
}
