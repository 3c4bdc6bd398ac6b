/*
 * Prism pub-sub event carrying an int payload to its subscribers.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    public class CancelDownloadEvent : PubSubEvent<int>
    {
    }
}
