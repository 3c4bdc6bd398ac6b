/*
 * Same values as Model.TextBlockStatus, but a distinct type that does not convert implicitly.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure
{
    public enum TextBlockStatus
    {
        Collapsed,Expanded
    }
}
