/*
 * Prism pub-sub event that publishes an int payload to its subscribers.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    public class PublicationDeletedEvent : PubSubEvent<int>
    {

    }
}
