using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Interface;

namespace ZalsaRen.Red.WPF.Module.Implementation
{
    /// <summary>
    /// Get or monit the Network.
    /// </summary>
    public class Network : INetwork
    {
        /// <summary>
        /// Always reports LAN, whatever url is passed.
        /// </summary>
        public NetworkTypeEnum GetNetworkType(string url = null)
        {
            return NetworkTypeEnum.LAN;
        }

        /// <summary>
        /// <see cref="INetwork"/>
        /// </summary>
        /// <returns></returns>
        public long GetFlowLimitation()
        {
            // Fixed at 20 MiB, that is 20,971,520 bytes.
            return 20 * 1024 * 1024;
        }
    }
}
