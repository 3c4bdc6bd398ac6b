using System.Threading.Tasks;

namespace ZalsaRen.Red.Common.Interface
{
    /// <summary>
    /// Checks that the content service can be reached.
    /// </summary>
    public interface IConnectionMonitor
    {
        /// <summary>True when the service of the country answers.</summary>
        Task<bool> PingService(string countryCode);
    }
}
