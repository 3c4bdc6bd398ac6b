/*
 * Prism pub-sub event whose payload is an IndexMenuItem from the infrastructure model.
 */
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    public class IndexChangedEvent : PubSubEvent<IndexMenuItem>
    {

    }
}
