/*
 * Error, Info and Confirm notification kinds, each carrying a matching Description attribute.
 */
using System.ComponentModel;
namespace ZalsaRen.Red.WPF.Module.Infrastructure
{
    public enum NotifyType
    {
        [Description("Error")]
        Error,

        [Description("Info")]
        Info,

        [Description("Confirm")]
        Confirm
    }
}
