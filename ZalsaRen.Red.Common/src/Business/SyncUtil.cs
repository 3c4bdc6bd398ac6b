using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Services;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// Keeps the session and annotations in step with the service.
    /// </summary>
    public class SyncUtil : AppServiceBase<SyncUtil>
    {
        /// <summary>
        /// Starts a token refresh and sync in the background and returns at once. When the service answers, the new
        /// token replaces the session's and the time is recorded as the last sync; when it refuses or cannot be
        /// reached, nothing changes and the next request tries again.
        /// </summary>
        public void RequestSyncAction()
        {
            LoginUserDetails user = GlobalAccess.Instance.CurrentUserInfo;
            if (user != null)
            {
                Task.Run(() => RefreshToken(user));
            }
        }

        private static async Task RefreshToken(LoginUserDetails user)
        {
            try
            {
                JObject answer = await ServiceClient.Instance.PostAsync<JObject>(user.Country.CountryCode, "refreshtoken", new object()).ConfigureAwait(false);
                string token = (string)answer["token"];
                if (!string.IsNullOrEmpty(token))
                {
                    user.Token = token;
                    GlobalAccess.Instance.Connection.Execute("UPDATE [User] SET Token = ? WHERE Email = ? AND ServiceCode = ?",
                        token, user.Email, user.Country.CountryCode);
                }
                SettingsUtil.Instance.SaveLastSyncedTime(DateTime.Now);
            }
            catch (Exception e) when (e is ServiceException || e is HttpRequestException || e is TaskCanceledException)
            {
            }
        }
    }
}
