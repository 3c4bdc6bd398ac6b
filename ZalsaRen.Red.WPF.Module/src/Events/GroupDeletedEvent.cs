/*
 * Prism pub-sub event that hands an int payload to each subscriber.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    public class GroupDeletedEvent : PubSubEvent<int>
    {
    }
}
