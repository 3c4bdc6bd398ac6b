/*
 * Prism pub-sub event that publishes a DownloadStatue payload to its subscribers.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    public class DownloadInitialEvent : PubSubEvent<DownloadStatue>
    {
    }
}
