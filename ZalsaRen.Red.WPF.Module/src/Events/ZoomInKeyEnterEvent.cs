using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    /// <summary>
    /// Prism pub-sub event that delivers an int payload when published.
    /// </summary>
    public class ZoomInKeyEnterEvent : PubSubEvent<int>
    {
    }
}
