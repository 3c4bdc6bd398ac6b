/*
 * Prism pub-sub event with an int payload, whose meaning is left to subscribers.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    public class MinimiseApplicationKeyEnterEvent : PubSubEvent<int>
    {
    }
}
