using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    /// <summary>
    /// Prism pub-sub event carrying an int payload to its subscribers.
    /// </summary>
    public class WindowSizeChangeEvent : PubSubEvent<int>
    {

    }
}
