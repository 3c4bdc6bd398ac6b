/*
 * Shared payload of the download events: a book id, its progress, a size and the publication
 * object.
 */
using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.WPF.Module.Events
{
    public class DownloadStatue
    {
        public int BookId { get; set; }

        public int Progress { get; set; }

        public long Size { get; set; }

        public Publication Book { get; set; }
    }
}
