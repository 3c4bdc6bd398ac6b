namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// A TOC entry of a title. The reading helper adds its members.
    /// </summary>
    public class BreadcrumbNav
    {
    }
}
