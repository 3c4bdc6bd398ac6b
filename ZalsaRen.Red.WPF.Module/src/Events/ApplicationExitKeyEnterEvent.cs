/*
 * Prism pub-sub event carrying an int payload through the event aggregator.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    public class ApplicationExitKeyEnterEvent : PubSubEvent<int>
    {
    }
}
