/*
 * Prism pub-sub event whose published payload is a single bool value.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    public class CancelDownloadAfterLogoutEvent : PubSubEvent<bool>
    {

    }
}
