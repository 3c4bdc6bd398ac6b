/*
 * Collapsed or Expanded state; a separate type from the same-named Infrastructure enum.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    public enum TextBlockStatus
    {
        Collapsed,
        Expanded
    }
}
