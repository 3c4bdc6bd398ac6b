/*
 * Prism pub-sub event carrying a double payload to its subscribers.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    public class ContentFontSizeChangeEvent : PubSubEvent<double>
    {
    }
}
