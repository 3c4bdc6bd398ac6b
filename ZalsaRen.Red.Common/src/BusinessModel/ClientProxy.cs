namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// The proxy the service client goes through.
    /// </summary>
    public class ClientProxy
    {
        /// <summary>
        /// Creates the proxy settings; port is text and may be empty.
        /// </summary>
        public ClientProxy(bool enableProxyCredential, string host, string port, string userName, string password)
        {
            EnableProxyCredential = enableProxyCredential;
            Host = host;
            Port = port;
            UserName = userName;
            Password = password;
        }

        /// <summary>Whether the user name and password are sent to the proxy.</summary>
        public bool EnableProxyCredential { get; }

        /// <summary>The proxy host.</summary>
        public string Host { get; }

        /// <summary>The proxy port, or empty.</summary>
        public string Port { get; }

        /// <summary>The proxy user name.</summary>
        public string UserName { get; }

        /// <summary>The proxy password.</summary>
        public string Password { get; }
    }
}
