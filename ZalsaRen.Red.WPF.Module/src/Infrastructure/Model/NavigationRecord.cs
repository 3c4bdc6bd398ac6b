/*
 * Records one navigation position by book, TOC and page numbers, with a navigation type and an
 * untyped Tag for extra data.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    /// <summary>
    /// navigation record
    /// </summary>
    public class NavigationRecord
    {
        public int BookId { get; set; }

        public int TOCId { get; set; }

        public int PageNum { get; set; }

        public NavigationType Type { get; set; }

        public object Tag { get; set; }        
    }
}
