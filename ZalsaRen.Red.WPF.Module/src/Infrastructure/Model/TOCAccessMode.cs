/*
 * Three TOC access modes: NoReload, IgnoreHistory and All.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    public enum TOCAccessMode
    {
        NoReload,
        IgnoreHistory,
        All
    }
}
