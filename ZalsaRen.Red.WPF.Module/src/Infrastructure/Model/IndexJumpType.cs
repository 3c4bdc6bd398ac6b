/*
 * Tells whether an index jump came from a link or a click.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    public enum IndexJumpType
    {
        Link,
        Click
    }
}
