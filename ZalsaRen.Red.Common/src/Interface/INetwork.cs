using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.Common.Interface
{
    /// <summary>
    /// The network connection.
    /// </summary>
    public interface INetwork
    {
        /// <summary>The kind of connection.</summary>
        NetworkTypeEnum GetNetworkType(string url = null);

        /// <summary>The download limit in bytes.</summary>
        long GetFlowLimitation();
    }
}
