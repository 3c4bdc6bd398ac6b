using System;
using System.Threading.Tasks;
using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// Sign-in, sign-out and passwords of the account.
    /// </summary>
    public class LoginUtil : AppServiceBase<LoginUtil>
    {
        /// <summary>
        /// The last signed-in user, or null when nobody has signed in on this device.
        /// </summary>
        public LoginUserDetails GetLastUserLoginInfo()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Checks the input, signs in and on success sets GlobalAccess.Instance.CurrentUserInfo.
        /// </summary>
        public Task<LoginStatusEnum> ValidateUserLogin(string email, string password, string countryCode, bool rememberPassword, string deviceName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Asks the service to send a password reset link.
        /// </summary>
        public Task<PasswordResetEnum> ResetPassword(string email, string countryCode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Replaces the temporary password of the signed-in user.
        /// </summary>
        public Task<PasswordChangeEnum> ChangePassword(string newPassword, string confirmPassword, bool rememberPassword)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The stored user of an email and country (with its remembered password), or null.
        /// </summary>
        public LoginUserDetails GetInfoOfLoggedUserByEmailCountry(string email, string countryCode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Signs out and clears the session.
        /// </summary>
        public void Logout()
        {
            throw new NotImplementedException();
        }
    }
}
