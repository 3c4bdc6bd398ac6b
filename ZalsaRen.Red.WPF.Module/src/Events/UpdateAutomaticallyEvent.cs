/*
 * Declares a Prism event whose payload, UpdateAutomaticallyStatue, bundles a book id with a DPSI
 * string and two boolean update flags.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Events
{
    public class UpdateAutomaticallyEvent : PubSubEvent<UpdateAutomaticallyStatue>
    {
    }

    public class UpdateAutomaticallyStatue
    {
        public int BookId;
        public string DPSI { get; set; }
        public bool IsAdditional { get; set; }
        public bool IsAutoUpdate { get; set; }
    }
}
