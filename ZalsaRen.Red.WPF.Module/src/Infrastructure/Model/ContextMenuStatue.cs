/*
 * Names the context-menu choices, from copying and sharing to annotation and highlight actions.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    public enum ContextMenuStatue
    {
        LegalDefine,
        Copy,
        AddAnnotation,
        EditAnnotation,
        ModifyHilight,
        DeleteAnnotation,
        DeleteHighlight,
        Share
    }
}
