/*
 * Prism pub-sub event with an untyped object payload, so subscribers must cast it.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    public class DownloadedEvent : PubSubEvent<object>
    {
    }
}
