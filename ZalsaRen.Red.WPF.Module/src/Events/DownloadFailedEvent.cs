/*
 * Prism pub-sub event carrying a DownloadStatue object that describes one download.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    public class DownloadFailedEvent : PubSubEvent<DownloadStatue>
    {
    }
}
