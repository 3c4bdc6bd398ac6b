/*
 * Prism pub-sub event with a DownloadStatue payload, like the other download events.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    public class DownloadSucceedEvent : PubSubEvent<DownloadStatue>
    {
    }
}
