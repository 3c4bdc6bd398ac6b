/*
 * Carries one search result location: file and guide card titles with a TOC id and page number.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    /// <summary>
    /// Search page model
    /// </summary>
    public class SearchPageModel
    {
        public string FileTitle { get; set; }

        public string GuideCardTitle { get; set; }

        public int TOCID { get; set; }

        public int PageNum { get; set; }
    }
}
