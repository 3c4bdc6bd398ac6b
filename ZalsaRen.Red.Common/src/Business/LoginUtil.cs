/*
 * Signs an account in and out, and resets or changes its password, through the country's web
 * service, keeping a copy of each account in the User table of the SQLite connection that
 * GlobalAccess holds. Input checks run first and return a status without any network call. A
 * ServiceException becomes a status by its Code, while other HTTP failures and timeouts give a
 * generic error. A successful sign-in sets GlobalAccess.Instance.CurrentUserInfo and inserts or
 * updates the row for that email and service code. ChangePassword and Logout act on that current
 * user, and StoredSession and GetLastUserLoginInfo read the rows back as LoginUserDetails.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Interface;
using ZalsaRen.Red.Common.Services;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// Sign-in, sign-out and passwords of the account.
    /// </summary>
    public class LoginUtil : AppServiceBase<LoginUtil>
    {
        /// <summary>The shortest password accepted.</summary>
        private const int MinPasswordLength = 6;

        private static readonly Regex EmailFormat = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// The last signed-in user, or null when nobody has signed in on this device.
        /// </summary>
        public LoginUserDetails GetLastUserLoginInfo()
        {
            // The newest LastLoginTime wins whether or not that user is still signed in; an empty
            // table gives null through FirstOrDefault and ToDetails.
            return ToDetails(Connection().Query<UserRecord>("SELECT * FROM [User] ORDER BY LastLoginTime DESC LIMIT 1").FirstOrDefault());
        }

        /// <summary>
        /// Checks the input, signs in and on success sets GlobalAccess.Instance.CurrentUserInfo.
        /// </summary>
        public async Task<LoginStatusEnum> ValidateUserLogin(string email, string password, string countryCode, bool rememberPassword, string deviceName)
        {
            email = email?.Trim();
            bool emptyEmail = string.IsNullOrEmpty(email), validEmail = !emptyEmail && EmailFormat.IsMatch(email);
            bool emptyPassword = string.IsNullOrEmpty(password), validPassword = !emptyPassword && password.Length >= MinPasswordLength;
            if (emptyEmail && emptyPassword)
            {
                return LoginStatusEnum.EmptyEmailAndEmptyPwdMsg;
            }
            if (emptyEmail && validPassword)
            {
                return LoginStatusEnum.EmptyEmailAndValidPwdMsg;
            }
            if (!validEmail)
            {
                // An empty email with a short password has no status of its own: it is reported as invalid.
                return emptyPassword ? LoginStatusEnum.InvalidEmailAndEmptyPwdMsg
                    : validPassword ? LoginStatusEnum.InvalidEmailAndValidPwdMsg : LoginStatusEnum.InvalidEmailAndInvalidPwdMsg;
            }
            if (!validPassword)
            {
                return emptyPassword ? LoginStatusEnum.ValidEmailAndEmptyPwdMsg : LoginStatusEnum.ValidEmailAndInvalidPwdMsg;
            }
            // The code must name a configured country; the Country found goes into the user
            // details, and its CountryCode keys the stored row.
            Country country = ConfigurationService.FindCountry(countryCode);
            if (country == null)
            {
                return LoginStatusEnum.NotSelectCountryMsg;
            }
            JObject answer;
            try
            {
                answer = await ServiceClient.Instance.PostAsync<JObject>(countryCode, "signin",
                    new { email, password, countryCode, deviceId = DeviceId() }).ConfigureAwait(false);
            }
            catch (ServiceException e)
            {
                // Service codes map as follows: 404 to AccountNotExistErrorMsg, 403 to
                // EmailOrPwdErrorMsg, 534 to Limit534, and any other code to WebExceptionMsg.
                return e.Code == 404 ? LoginStatusEnum.AccountNotExistErrorMsg
                    : e.Code == 403 ? LoginStatusEnum.EmailOrPwdErrorMsg
                    : e.Code == 534 ? LoginStatusEnum.Limit534 : LoginStatusEnum.WebExceptionMsg;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                // A network failure or a timed-out request ends here; exceptions of other types
                // are not caught and leave the method.
                return LoginStatusEnum.WebExceptionMsg;
            }
            // The email kept is the one in the answer, not the typed one, so the row lookup below
            // uses the service's spelling; the password is kept only when rememberPassword is set.
            var user = new LoginUserDetails
            {
                Email = (string)answer["email"],
                FullName = (string)answer["fullName"],
                Country = country,
                NeedChangePassword = (bool)answer["needChangePassword"],
                TypedPassword = rememberPassword ? password : string.Empty,
                Token = (string)answer["token"]
            };
            // A user not seen before on this device gets a new record, which Save inserts while
            // its RowId is still 0.
            var record = FindRecord(user.Email, country.CountryCode) ?? new UserRecord { Email = user.Email, ServiceCode = country.CountryCode };
            record.FullName = user.FullName;
            record.NeedChangePassword = user.NeedChangePassword;
            record.TypedPassword = user.TypedPassword;
            // Stamping the sign-in time makes this user the one GetLastUserLoginInfo returns next.
            record.LastLoginTime = DateTime.UtcNow;
            // A temporary password opens no lasting session: it is kept only once the password is changed.
            record.IsLogin = !user.NeedChangePassword;
            // The in-memory user keeps its token even when the row's token is blanked, and
            // ChangePassword later copies it to the row.
            record.Token = record.IsLogin ? user.Token : string.Empty;
            Save(record);
            // This is set even when NeedChangePassword is true, since ChangePassword reads the
            // user and its country from here.
            GlobalAccess.Instance.CurrentUserInfo = user;
            return LoginStatusEnum.Success;
        }

        /// <summary>
        /// Asks the service to send a password reset link.
        /// </summary>
        public async Task<PasswordResetEnum> ResetPassword(string email, string countryCode)
        {
            email = email?.Trim();
            if (string.IsNullOrEmpty(email) || !EmailFormat.IsMatch(email))
            {
                return PasswordResetEnum.InvalidEmail;
            }
            if (ConfigurationService.FindCountry(countryCode) == null)
            {
                return PasswordResetEnum.NotSelectCountry;
            }
            try
            {
                // Only whether the call throws matters; the answer body is discarded.
                await ServiceClient.Instance.PostAsync<JObject>(countryCode, "resetpassword",
                    new { email, countryCode, deviceId = DeviceId() }).ConfigureAwait(false);
                return PasswordResetEnum.Success;
            }
            catch (ServiceException e)
            {
                // Unlike sign-in, 534 here means DeviceIdNotMatch, and 403 falls to Error along
                // with every other code.
                return e.Code == 404 ? PasswordResetEnum.AccountNotExist
                    : e.Code == 534 ? PasswordResetEnum.DeviceIdNotMatch : PasswordResetEnum.Error;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                return PasswordResetEnum.Error;
            }
        }

        /// <summary>
        /// Replaces the temporary password of the signed-in user.
        /// </summary>
        public async Task<PasswordChangeEnum> ChangePassword(string newPassword, string confirmPassword, bool rememberPassword)
        {
            // Length is checked before the match, so "abc" against "xyz" gives ShortPassword, and
            // null fails the same way; the comparison is ordinal, so case matters.
            if (newPassword == null || newPassword.Length < MinPasswordLength)
            {
                return PasswordChangeEnum.ShortPassword;
            }
            if (newPassword != confirmPassword)
            {
                return PasswordChangeEnum.NotMatch;
            }
            var user = GlobalAccess.Instance.CurrentUserInfo;
            // With nobody signed in, the service is not called.
            if (user == null)
            {
                return PasswordChangeEnum.Error;
            }
            try
            {
                await ServiceClient.Instance.PostAsync<JObject>(user.Country.CountryCode, "changepassword", new { newPassword }).ConfigureAwait(false);
            }
            catch (Exception e) when (e is ServiceException || e is HttpRequestException || e is TaskCanceledException)
            {
                return PasswordChangeEnum.Error;
            }
            // The current user changes only after the service has accepted the password; any
            // caught failure returns Error with memory and rows untouched.
            user.NeedChangePassword = false;
            user.TypedPassword = rememberPassword ? newPassword : string.Empty;
            // Writing IsLogin and the token here opens the stored session that sign-in withheld
            // for a temporary password, so StoredSession can find it; with no row, the change
            // still reports Success.
            var record = FindRecord(user.Email, user.Country.CountryCode);
            if (record != null)
            {
                record.NeedChangePassword = false;
                record.TypedPassword = user.TypedPassword;
                record.IsLogin = true;
                record.Token = user.Token;
                Save(record);
            }
            return PasswordChangeEnum.Success;
        }

        /// <summary>
        /// The stored user of an email and country (with its remembered password), or null.
        /// </summary>
        public LoginUserDetails GetInfoOfLoggedUserByEmailCountry(string email, string countryCode)
        {
            // Only the email is trimmed and matched without regard to case; a null email binds as
            // SQL NULL, which equals no row, so the result is null.
            return ToDetails(FindRecord(email?.Trim(), countryCode));
        }

        /// <summary>
        /// Signs out and clears the session.
        /// </summary>
        public void Logout()
        {
            // When no one is signed in there is nothing to do, and the stored rows are left as
            // they are.
            var user = GlobalAccess.Instance.CurrentUserInfo;
            if (user == null)
            {
                return;
            }
            // A failed request surfaces from Wait as an AggregateException and is swallowed; a
            // request still running after 10 seconds is left running and Wait returns false, so in
            // both cases sign-out goes on locally.
            try
            {
                // The session ends here even when the service cannot be told within a few seconds.
                ServiceClient.Instance.PostAsync<JObject>(user.Country.CountryCode, "signout", new { }).Wait(TimeSpan.FromSeconds(10));
            }
            catch (AggregateException)
            {
            }
            // Clears the session and token of the matching row but keeps TypedPassword, so a
            // remembered password survives sign-out; after this, StoredSession no longer returns
            // this user.
            Connection().Execute("UPDATE [User] SET IsLogin = 0, Token = '' WHERE Email = ? COLLATE NOCASE AND ServiceCode = ?",
                user.Email, user.Country.CountryCode);
            GlobalAccess.Instance.CurrentUserInfo = null;
        }

        /// <summary>
        /// The user whose session is still open (signed in and not signed out), or null; read by GlobalAccess.Init.
        /// </summary>
        internal LoginUserDetails StoredSession()
        {
            // Only rows with IsLogin = 1 count, newest first; a user who signed in with a
            // temporary password and never changed it has IsLogin 0 and is not restored.
            return ToDetails(Connection().Query<UserRecord>("SELECT * FROM [User] WHERE IsLogin = 1 ORDER BY LastLoginTime DESC LIMIT 1").FirstOrDefault());
        }

        private static SQLite.SQLiteConnection Connection()
        {
            return GlobalAccess.Instance.Connection;
        }

        private static string DeviceId()
        {
            // Resolved from the IoC container on each call; the id goes with sign-in and reset
            // requests.
            return IoCContainer.Instance.ResolveInterface<IDevice>().GetDeviceID();
        }

        private static UserRecord FindRecord(string email, string countryCode)
        {
            return Connection().Query<UserRecord>("SELECT * FROM [User] WHERE Email = ? COLLATE NOCASE AND ServiceCode = ?", email, countryCode).FirstOrDefault();
        }

        private static void Save(UserRecord record)
        {
            if (record.RowId == 0)
            {
                Connection().Insert(record);
            }
            else
            {
                Connection().Update(record);
            }
        }

        private static LoginUserDetails ToDetails(UserRecord record)
        {
            // A missing record gives null, and a null TypedPassword becomes an empty string, so
            // callers need no null check.
            if (record == null)
            {
                return null;
            }
            return new LoginUserDetails
            {
                Email = record.Email,
                FullName = record.FullName,
                // A country dropped from the countries file keeps its code, so callers can still read it.
                Country = ConfigurationService.FindCountry(record.ServiceCode) ?? new Country { CountryCode = record.ServiceCode },
                NeedChangePassword = record.NeedChangePassword,
                TypedPassword = record.TypedPassword ?? string.Empty,
                Token = record.Token
            };
        }
    }
}
