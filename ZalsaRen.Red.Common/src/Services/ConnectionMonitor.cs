using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ZalsaRen.Red.Common.Interface;

namespace ZalsaRen.Red.Common.Services
{
    /// <summary>
    /// Tells whether a country's content service answers.
    /// </summary>
    public class ConnectionMonitor : IConnectionMonitor
    {
        /// <summary>
        /// Pings the service of the country; false when it cannot be reached or does not answer the ping.
        /// </summary>
        public async Task<bool> PingService(string countryCode)
        {
            try
            {
                await ServiceClient.Instance.PostAsync<JObject>(countryCode, "ping", new { }).ConfigureAwait(false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
