/*
 * Prism pub-sub event carrying a DownloadStatue, the shared download payload type.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    public class DownloadingProgressEvent : PubSubEvent<DownloadStatue>
    {
    }
}
