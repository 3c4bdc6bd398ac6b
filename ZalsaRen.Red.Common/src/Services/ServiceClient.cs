using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;

namespace ZalsaRen.Red.Common.Services
{
    /// <summary>
    /// JSON over HTTP to a country's content service (the address from the countries file), through the stored proxy,
    /// sending the signed-in user's token. Every await leaves the caller's context, so callers may block on it.
    /// </summary>
    public class ServiceClient
    {
        private readonly object gate = new object();
        private HttpClient client;
        private string clientProxyKey;

        /// <summary>
        /// The shared client.
        /// </summary>
        public static ServiceClient Instance { get; } = new ServiceClient();

        /// <summary>
        /// POSTs the request as JSON to {ServiceAddress}/api/{action} and reads the answer as T. An error answer throws
        /// ServiceException; a network failure throws HttpRequestException or TaskCanceledException.
        /// </summary>
        public async Task<T> PostAsync<T>(string countryCode, string action, object request)
        {
            using (var message = new HttpRequestMessage(HttpMethod.Post, Address(countryCode, "api/" + action)))
            {
                message.Content = new StringContent(JsonConvert.SerializeObject(request ?? new object()), Encoding.UTF8, "application/json");
                using (var response = await Send(message, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false))
                {
                    string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw ErrorOf(response.StatusCode, body);
                    }
                    return JsonConvert.DeserializeObject<T>(body);
                }
            }
        }

        /// <summary>
        /// GETs {ServiceAddress}/{path} and returns the response once its headers are read, whatever its status; the
        /// caller reads and disposes it. A network failure throws HttpRequestException or TaskCanceledException.
        /// </summary>
        public Task<HttpResponseMessage> GetAsync(string countryCode, string path)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, Address(countryCode, path)), HttpCompletionOption.ResponseHeadersRead);
        }

        private Task<HttpResponseMessage> Send(HttpRequestMessage message, HttpCompletionOption completion)
        {
            string token = GlobalAccess.Instance.CurrentUserInfo?.Token;
            if (!string.IsNullOrEmpty(token))
            {
                message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return Client().SendAsync(message, completion);
        }

        private static Uri Address(string countryCode, string path)
        {
            Country country = ConfigurationService.FindCountry(countryCode);
            if (country == null || string.IsNullOrEmpty(country.ServiceAddress))
            {
                throw new ArgumentException("No service address for country '" + countryCode + "'.", nameof(countryCode));
            }
            return new Uri(country.ServiceAddress.TrimEnd('/') + "/" + path.TrimStart('/'));
        }

        private static ServiceException ErrorOf(HttpStatusCode status, string body)
        {
            try
            {
                JObject error = JObject.Parse(body);
                if (error["code"] != null)
                {
                    return new ServiceException((int)error["code"], (string)error["message"]);
                }
            }
            catch (JsonException)
            {
            }
            return new ServiceException((int)status, body);
        }

        /// <summary>
        /// One HttpClient per proxy setting: it is made anew when the stored proxy changes.
        /// </summary>
        private HttpClient Client()
        {
            ClientProxy proxy = SettingsUtil.Instance.GetProxyInfo();
            string key = proxy == null || string.IsNullOrEmpty(proxy.Host) ? string.Empty
                : string.Join("\n", proxy.Host, proxy.Port, proxy.EnableProxyCredential, proxy.UserName, proxy.Password);
            lock (gate)
            {
                if (client == null || key != clientProxyKey)
                {
                    var handler = new HttpClientHandler();
                    if (key.Length > 0)
                    {
                        WebProxy webProxy;
                        try
                        {
                            webProxy = string.IsNullOrEmpty(proxy.Port) ? new WebProxy(proxy.Host) : new WebProxy(proxy.Host, int.Parse(proxy.Port));
                        }
                        catch (Exception e) when (e is UriFormatException || e is ArgumentException)
                        {
                            // A proxy that makes no address fails every request, as an unreachable one would.
                            throw new HttpRequestException("The stored proxy is not a usable address.", e);
                        }
                        if (proxy.EnableProxyCredential)
                        {
                            webProxy.Credentials = new NetworkCredential(proxy.UserName, proxy.Password);
                        }
                        handler.Proxy = webProxy;
                        handler.UseProxy = true;
                    }
                    client = new HttpClient(handler);
                    clientProxyKey = key;
                }
                return client;
            }
        }
    }
}
